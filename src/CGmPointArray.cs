/// <summary>
/// An array of native geometry points. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CGmPointArray { }
