/// <summary>
/// A native geometry plane: a point and a normal. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CGmPlane { }
