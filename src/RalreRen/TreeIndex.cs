namespace RalreRen
{
    /// <summary>
    /// The filter trees of the clash and clearance settings: the projects, selection A (the sources)
    /// and selection B (the targets) by discipline, and the systems.
    /// </summary>
    public enum TreeIndex
    {
        Projects,
        SelectionAPiping,
        SelectionAVentilation,
        SelectionAElectrical,
        SelectionAGenericModel,
        SelectionBPiping,
        SelectionBVentilation,
        SelectionBElectrical,
        SelectionBArchitectural,
        SelectionBStructural,
        SelectionBGenericModel,
        SelectionBOther,
        SystemPiping,
        SystemVentilation
    }
}
