/// <summary>
/// A vertex of the clash engine's triangle meshes, held through pointers only.
/// </summary>
internal struct TmVertex { }
