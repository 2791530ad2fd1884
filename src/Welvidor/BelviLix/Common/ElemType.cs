using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Common
{
    /// <summary>
    /// The categories that hold BelviLix's own kinds of element.
    /// </summary>
    public enum ElemType
    {
        /// <summary>A selection area: a generic model family of its own, named after its code.</summary>
        SelectionArea = BuiltInCategory.OST_GenericModel
    }
}
