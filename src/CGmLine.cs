/// <summary>
/// A native geometry line: a point and a direction. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CGmLine { }
