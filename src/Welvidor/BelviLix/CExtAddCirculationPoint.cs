/*
 * Places a circulation point at the open end of a pipe the user picks, then sets its MC_R
 * parameter to half the diameter of the pipe it is joined to. installProduct is the hook the
 * CExtAddProduct base calls, and it forwards to installProductNew. installProductNew has
 * CRevProductInstaller place the instance and then runs setSize inside a transaction of its own.
 * getInstallationData asks the user nothing and reports success.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common.Element;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.BelviLix
{
  [Journaling(JournalingMode.UsingCommandData)]
  [Transaction(TransactionMode.Manual)]
  [ARevVirtualDbCategories(BuiltInCategory.OST_MechanicalEquipment)]
  [ARevDatasetDemand(true)]
  [CommandId(CommandId.AddCirculationPoint)]
  public class CExtAddCirculationPoint : CExtAddProduct
  {
    [return: MarshalAs(UnmanagedType.U1)]
    override private protected bool installProduct(CRevProduct product)
    {
      return (installProductNew(product));
    }

    /// <summary>
    /// Installs the circulation point at the open end of the pipe the user picks, joined to it,
    /// and sizes it by the pipe.
    /// </summary>
    private protected bool installProductNew(CRevProduct product)
    {
      Connector curveConnector;
      FamilyInstance instance = new CRevProductInstaller(m_uiDocument, product).installAtOpenEnd(out curveConnector);
      // The command uses manual transaction mode, so the size change needs its own transaction.
      // The CRevElement wrapper is disposed together with that transaction.
      using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74542, "Circulation point size")))
      using (CRevElement revElement = new CRevElement(instance))
      {
        transaction.Start();
        setSize(revElement);
        transaction.Commit();
      }
      return true;
    }

    /// <summary>
    /// A circulation point takes its size from its pipe, so nothing is asked.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    override private protected unsafe bool getInstallationData(CRevProduct product, CMrvDeviceInstallationInfo* iData)
    {
      return (true);
    }

    /// <summary>
    /// Looks at the elements next to the new instance and writes the radius of each pipe it finds
    /// to MC_R, for example a diameter of 0.1 gives 0.05 in the same units. When a neighbour is a
    /// pipe fitting, the fitting's own neighbours are asked for with the instance's id, and the
    /// first of them is used instead. This way a point joined through a fitting still takes its
    /// size from the element beyond the fitting.
    /// </summary>
    private protected void setSize(CRevElement revElement)
    {
      Element neighbour = null;
      CRevElement tempRevElement = null;
      List<Element> neighbours = null;
      Pipe pipe = null;

      neighbours = revElement.neighbourElements(0);

      foreach (Element tmpNeighbour in neighbours)
      {
        neighbour = tmpNeighbour;
        if (ElementBase.CategoryOf64(neighbour) == (long)BuiltInCategory.OST_PipeFitting)
        {
          using (tempRevElement = new CRevElement(neighbour))
          {
            // This reassigns neighbours, but the foreach keeps going through the list it started
            // with, because C# evaluates that expression only once.
            neighbours = tempRevElement.neighbourElements(revElement.element.Id.GetValue());
            if (neighbours.Count == 0)
            {
              // A fitting with nothing beyond it is skipped, so nothing is sized from it.
              continue;
            }
            neighbour = neighbours[0];
          }
        }
        if (ElementBase.CategoryOf64(neighbour) == (long)BuiltInCategory.OST_PipeCurves)
        {
          pipe = (Pipe)neighbour;
          // When more than one pipe is found, each one writes in turn and the last one wins.
          revElement.Parameters.setValue<double>("MC_R", pipe.Diameter / 2);
        }
      }
    }
  }
}
