/// <summary>
/// A native geometry line segment between two points. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CGmLineSegment { }
