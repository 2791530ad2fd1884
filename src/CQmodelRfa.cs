/// <summary>
/// A Qmodel read from a Revit family file. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct CQmodelRfa { }
