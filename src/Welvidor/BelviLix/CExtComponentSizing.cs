/*
 * Resizes pipe or duct accessories to match the pipes or ducts joined to their connectors. The two
 * attributed commands differ only in the m_isPiping flag their constructors set. The shared
 * CExtComponentSizing does the work in one transaction that is rolled back when nothing was
 * resized, and lists the new sizes in millimetres. Disposal chains down from each subclass's
 * Dispose(bool), through its own final step, to the base's resource removal.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [Regeneration(RegenerationOption.Manual)]
  [CommandId(Command.CommandId.ResizeComponents)]
  [ARevDatasetDemand(false)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_PipeAccessory, Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves,
    Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves, Autodesk.Revit.DB.BuiltInCategory.OST_PipeInsulations)]
  public class CExtComponentSizingPiping : CExtComponentSizing
  {
    public CExtComponentSizingPiping() : base()
    {
      // True restricts resizing to pipe accessories joined to pipes.
      m_isPiping = true;
    }

    private void DoFinalActions()
    {
    }

    /// <summary>
    /// The finally block makes the base disposal run even if DoFinalActions throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          DoFinalActions();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }

  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [Regeneration(RegenerationOption.Manual)]
  [CommandId(Command.CommandId.ResizeComponentsVen)]
  [ARevDatasetDemand(false)]
  [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_DuctAccessory, Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves,
    Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves, Autodesk.Revit.DB.BuiltInCategory.OST_DuctInsulations)]
  public class CExtComponentSizingVen : CExtComponentSizing
  {
    public CExtComponentSizingVen() : base()
    {
      // False restricts resizing to duct accessories joined to ducts.
      m_isPiping = false;
      // Resizing hvac components
    }

    private void DoFinalActions()
    {
    }

    /// <summary>
    /// As in the piping command, the finally block guarantees the base disposal runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          DoFinalActions();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }

  public class CExtComponentSizing : CExtBaseCommand, IDisposable
  {
    // Is this pipe sizing -setting
    protected bool m_isPiping = false;
    public CExtComponentSizing() : base()
    {
    }

    private void removeResources()
    {
    }

    /// <summary>
    /// Gives the selected components, or the ones the user picks, the size of the pipe or duct each
    /// connector of theirs joins.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private protected override bool performCommandTasks()
    {
      // Only family instances of this one category are resized; other selected elements are
      // skipped without a message.
      BuiltInCategory category = m_isPiping ? BuiltInCategory.OST_PipeAccessory : BuiltInCategory.OST_DuctAccessory;
      ICollection<ElementId> ids = m_uiDocument.Selection.GetElementIds();
      // An existing selection is used as is; only an empty one leads to picking. Cancelling the
      // pick raises an exception out of this method.
      if (ids.Count == 0)
      {
        ids = m_uiDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, "Select the components to resize").Select(r => r.ElementId).ToList();
      }
      List<String> resized = new List<String>();
      using (Transaction transaction = new Transaction(m_document, "Resize Components"))
      {
        transaction.Start();
        foreach (FamilyInstance component in ids.Select(id => m_document.GetElement(id)).OfType<FamilyInstance>().Where(e => e.Category?.BuiltInCategory == category))
        {
          String size = null;
          // A component with no MEP model or connector manager yields no connectors and is left
          // out of the list.
          foreach (Connector connector in component.MEPModel?.ConnectorManager?.Connectors.Cast<Connector>() ?? Enumerable.Empty<Connector>())
          {
            // Takes the first pipe or duct among the elements joined to this connector. Fittings
            // and other owners are ignored, and a connector joined to none of them is skipped.
            MEPCurve curve = connector.AllRefs.Cast<Connector>().Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault();
            if (curve == null)
            {
              continue;
            }
            // A positive diameter marks a round curve, whose radius is half the diameter.
            // Otherwise width and height are copied, as for a rectangular section.
            if (curve.Diameter > 0)
            {
              connector.Radius = curve.Diameter / 2;
            }
            else
            {
              connector.Width = curve.Width;
              connector.Height = curve.Height;
            }
            // Each sized connector appends one entry. Example: 0.164 ft round, then 0.5 × 0.25 ft
            // rectangular, gives "50 mm, 152.4 x 76.2 mm".
            size = (size == null ? "" : size + ", ") + (curve.Diameter > 0 ? format(curve.Diameter) : format(curve.Width) + " x " + format(curve.Height)) + " mm";
          }
          if (size != null)
          {
            resized.Add(component.Name + " (" + component.Id + "): " + size);
          }
        }
        // Rolling back when no component was sized leaves the model unchanged, and the command
        // returns false after the message.
        if (resized.Count == 0)
        {
          transaction.RollBack();
          TaskDialog.Show("BelviLix", "None of the selected elements is a " + (m_isPiping ? "pipe" : "duct") + " component joined to a " + (m_isPiping ? "pipe." : "duct."));
          return false;
        }
        transaction.Commit();
      }
      TaskDialog.Show("Resize Components", String.Join("\n", resized));
      return true;
    }

    /// <summary>
    /// Converts internal feet to millimetres with at most one decimal, culture-independent.
    /// Example: 0.25 ft → "76.2".
    /// </summary>
    private static String format(double feet)
    {
      return UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Millimeters).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        removeResources();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      // SuppressFinalize follows the full Dispose(true) call, so the finalizer is not run on the
      // already disposed object.
      GC.SuppressFinalize(this);

      GC.KeepAlive(this);
    }
  }
}
