using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using System;
using System.Runtime.InteropServices;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [Regeneration(RegenerationOption.Manual)]
  [CommandId(Command.CommandId.CmdWarningsErrorsPipe)]
  [ARevDatasetDemand(false)]
  public class CExtErrorsAndWarningsPiping : CExtErrorsAndWarnings
  {
    public CExtErrorsAndWarningsPiping() : base()
    {
      // Set after the base constructor has run; the same command serves both pipe and ventilation
      // lists.
      isPiping = true;
      // No dataset is needed
    }

    private void removeResources()
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The try/finally makes sure the base cleanup runs even if the local cleanup throws.
        try
        {
          removeResources(); 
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
  [CommandId(Command.CommandId.CmdWarningsErrorsVen)]
  [ARevDatasetDemand(false)]
  public class CExtErrorsAndWarningsVentilation : CExtErrorsAndWarnings
  {
    public CExtErrorsAndWarningsVentilation() : base()
    {
      isPiping = false;
      // No dataset is needed
    }

    private void removeResources()
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The try/finally makes sure the base cleanup runs even if the local cleanup throws.
        try
        {
          removeResources();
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
  /// Shared base for the error and warning lists; isPiping is false until a subclass sets it.
  /// </summary>
  public class CExtErrorsAndWarnings : CExtBaseCommand, IDisposable
  {
    protected bool isPiping = false;
    public CExtErrorsAndWarnings() : base()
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
