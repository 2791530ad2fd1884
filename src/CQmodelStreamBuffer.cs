/// <summary>
/// A byte buffer that a Qmodel is written to. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CQmodelStreamBuffer { }
