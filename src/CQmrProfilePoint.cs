/// <summary>
/// A point of a Qmodel family's profile curve. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CQmrProfilePoint { }
