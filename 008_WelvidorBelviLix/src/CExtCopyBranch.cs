using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Regeneration is manual; the virtual database covers both duct and pipe curves and fittings, so
  /// either kind of branch can be copied.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [CommandId(Command.CommandId.CopyBranch)]
  [ARevDatasetDemand(false)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves, Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting,
    Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves, Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)]
  public class CExtCopyBranch : CExtBaseCommand
  { }
}
