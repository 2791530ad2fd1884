/// <summary>
/// A native geometry coordinate system: an origin and three axes. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CGmCoordSystem { }
