/// <summary>
/// A native array of 32-bit integers. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CInt32Array { }
