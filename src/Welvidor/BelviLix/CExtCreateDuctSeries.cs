using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Needs the dataset and manual regeneration; the virtual database covers ducts, flex ducts and
  /// duct fittings.
  /// </summary>
  [ARevDatasetDemand(true)]
  [Journaling(JournalingMode.UsingCommandData)]
  [Regeneration(RegenerationOption.Manual)]
  [Transaction(TransactionMode.Manual)]
  [ARevVirtualDbCategories(BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_FlexDuctCurves, BuiltInCategory.OST_DuctFitting)]
  [CommandId(CommandId.AddDuctSeries)]
  public class CExtCreateDuctSeries : CExtBaseCommand
  {
    /// <summary>
    /// Makes the duct types of the dataset's duct series that the project lacks.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      return CRevSeries.create(m_rdocument, "Duct");
    }
  }
}
