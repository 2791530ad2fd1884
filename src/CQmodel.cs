/// <summary>
/// A Qmodel, the native product model of a family. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CQmodel { }
