/// <summary>
/// The spatial hash's key hasher (djb2), held through pointers only.
/// </summary>
internal struct HashFunDjb2_THSH { }
