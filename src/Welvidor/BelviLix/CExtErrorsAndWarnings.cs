/*
 * Scans every element of the project for faults in its piping or ventilation connectors. The two
 * attributed commands set isPiping to choose the domain, and the base does the work. An open
 * connector is an error. A pipe or duct curve without a system is a warning, and so is a terminal
 * of a listed category whose single connector has no flow. The findings go into one dialog, errors
 * before warnings, and the elements concerned become the selection.
 */
using Autodesk.Revit.Attributes;
using Welvidor.BelviLix.Command;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Features.Common;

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

  public class CExtErrorsAndWarnings : CExtBaseCommand, IDisposable
  {
    protected bool isPiping = false;
    public CExtErrorsAndWarnings() : base()
    {
    }

    /// <summary>
    /// Checks the project's ducts or pipes and their parts, lists the errors and warnings found and
    /// selects the elements they are on: an open connector is an error; a duct or pipe in no system
    /// and a terminal without flow are warnings.
    /// </summary>
    private protected override bool performCommandTasks()
    {
      // Only connectors of this domain count, so a piping check ignores duct connectors on the
      // same element.
      Domain domain = isPiping ? Domain.DomainPiping : Domain.DomainHvac;
      List<String> errors = new List<String>(), warnings = new List<String>();
      List<ElementId> faulty = new List<ElementId>();
      // The scan covers the whole document, not just the active view or the selection.
      foreach (Element element in new FilteredElementCollector(m_document).WhereElementIsNotElementType())
      {
        // Elements with no connector in the domain add no finding.
        List<Connector> connectors = ChangeSegmentOffsetElements.connectorsOf(element).Where(c => c.Domain == domain).ToList();
        // Comparing counts against this snapshot adds an element to faulty once, however many
        // findings it has.
        int before = errors.Count + warnings.Count;
        if (connectors.Any(c => !c.IsConnected))
        {
          errors.Add("Error: open end at " + label(element));
        }
        if (connectors.Count > 0 && element is MEPCurve && ((MEPCurve)element).MEPSystem == null)
        {
          warnings.Add("Warning: " + label(element) + " is in no system");
        }
        // The category lists hold nullable values so that a null Category gives null and fails the
        // match instead of throwing. Flow at or below zero counts as none.
        if (connectors.Count == 1 && Array.IndexOf(isPiping ? sm_pipingTerminals : sm_ventilationTerminals, element.Category?.BuiltInCategory) >= 0 && connectors[0].Flow <= 0)
        {
          warnings.Add("Warning: the terminal " + label(element) + " has no flow");
        }
        if (errors.Count + warnings.Count > before)
        {
          faulty.Add(element.Id);
        }
      }
      String network = isPiping ? "pipework" : "ductwork";
      // Example: "1 errors and 2 warnings in the pipework:" followed by the error line, then the
      // two warning lines.
      TaskDialog.Show("Errors and Warnings", errors.Count + warnings.Count == 0 ? "The " + network + " has no errors or warnings."
        : errors.Count + " errors and " + warnings.Count + " warnings in the " + network + ":\n" + String.Join("\n", errors.Concat(warnings)));
      // The selection is replaced, and a clean result clears it.
      m_uiDocument.Selection.SetElementIds(faulty);
      return true;
    }

    private static String label(Element element)
    {
      // An empty name falls back to the category name. Example: "Standard (123456)".
      return (String.IsNullOrEmpty(element.Name) ? element.Category?.Name : element.Name) + " (" + element.Id + ")";
    }

    private static readonly BuiltInCategory?[] sm_ventilationTerminals = { BuiltInCategory.OST_DuctTerminal };

    private static readonly BuiltInCategory?[] sm_pipingTerminals = { BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_Sprinklers };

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
      GC.SuppressFinalize(this);

      GC.KeepAlive(this);
    }
  }
}
