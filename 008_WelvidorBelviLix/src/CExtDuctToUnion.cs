using Autodesk.Revit.Attributes;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Works on duct fittings and duct curves.
    /// </summary>
    [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting,
                              Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves),
    ARevDatasetDemand(false),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandUnion)]
    public class CExtDuctToUnion : CExtBaseCommand
    {
    }
}
