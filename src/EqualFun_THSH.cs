/// <summary>
/// The spatial hash's key comparer, held through pointers only.
/// </summary>
internal struct EqualFun_THSH { }
