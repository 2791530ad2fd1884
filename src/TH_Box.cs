/// <summary>
/// A box key of the clash engine's spatial hash, held through pointers only.
/// </summary>
internal struct TH_Box { }
