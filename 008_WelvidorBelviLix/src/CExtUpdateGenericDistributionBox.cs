using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Update generic distribution box.
    /// </summary>
    [ARevDatasetDemand(false),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitMElUpdateDistributionBoxCommand)]
    public class CExtUpdateGenericDistributionBox : CExtBaseCommand
    {
    }
}
