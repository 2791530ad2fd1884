using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using System;
using System.Runtime.InteropServices;

namespace Welvidor.BelviLix
{
  /// <summary>
  /// Pipe resizing runs with manual regeneration; its virtual database holds pipe accessories,
  /// pipes, flex pipes and insulation.
  /// </summary>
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
      // Set after the base constructor has run, so the base constructor always sees false.
      m_isPiping = true;
    }

    private void DoFinalActions()
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The try/finally makes sure the base cleanup runs even if the final actions throw.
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
        // Finalizer path: only the base is told, and managed cleanup is skipped.
        base.Dispose(false);
      }
    }
  }

  /// <summary>
  /// Duct counterpart of the piping command, with duct categories in the virtual database.
  /// </summary>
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
      m_isPiping = false;
      // Resizing hvac components
    }

    private void DoFinalActions()
    {
    }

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

  /// <summary>
  /// Shared base for both sizing commands, following the standard dispose pattern.
  /// </summary>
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
      // The object is already cleaned up, so finalization is not needed.
      GC.SuppressFinalize(this);

      GC.KeepAlive(this);
    }
  }
}
