/// <summary>
/// A point of a Qmodel family's model. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CQmrPoint { }
