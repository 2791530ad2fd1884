/// <summary>
/// Memory layouts of the matrix library's objects (matrices, blocks, expressions, evaluators and
/// their functors) that the module's generated helpers hold pointers to; C# reads none of their
/// fields.
/// </summary>
internal static class Eigen
{
    /// <summary>
    /// These empty structs declare no fields, so C# code can hold, pass and compare pointers to
    /// them but read nothing through them. An empty struct still has a size of one byte in C#, so
    /// the sizeof of one of these structs tells nothing about the native object it is used for.
    /// </summary>
    internal struct adv { }
    internal struct aec { }
    internal struct aex { }
    internal struct age { }
    internal struct agh { }
    internal struct agv { }
    internal struct agw { }
    internal struct ahl { }
    internal struct ahm { }
    internal struct ahr { }
    internal struct ahs { }
    internal struct aht { }
    internal struct aii { }
    internal struct ail { }
    internal struct aix { }
    internal struct aiy { }
    internal struct ajd { }
    internal struct aje { }
    internal struct ajf { }
    internal struct ajg { }
    internal struct ajh { }
    internal struct aji { }
    internal struct ajo { }
    internal struct ajp { }
    internal struct ajq { }
    internal struct ajs { }
    internal struct akg { }
    internal struct akh { }
    internal struct akj { }
    internal struct akk { }
    internal struct akn { }
    internal struct ako { }
    internal struct akp { }
    internal struct akq { }
    internal struct akr { }
    internal struct aks { }
    internal struct akv { }
    internal struct akx { }
    internal struct aky { }
    internal struct ala { }
    internal struct alb { }
    internal struct alc { }
    internal struct alj { }
    internal struct alk { }

    /// <summary>
    /// The @ prefix lets the keyword internal serve as the nested class's name. Its structs are
    /// empty pointer targets in the same way as the ones above and hold no data.
    /// </summary>
    internal static class @internal
    {
        internal struct aja { }
        internal struct ajr { }
        internal struct akz { }
        internal struct ald { }
        internal struct ale { }
    }
}
