/*
 * Base for commands that place a component, built on the product-adding flow of CExtAddProduct. It
 * keeps the per-command state of that placement: the installation type and stage, the tool window
 * with its model, the element, curve or point being targeted, and the component product being
 * placed. Subclasses supply the selection filter, the product details for a given size, and the
 * toolbar template. Two predicates decide whether the user may switch to auto size or to smart
 * connection. The first reads the component's size lock and the second reads the active view's
 * type.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Features.Piping;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.GUI.UserControls;
using Welvidor.BelviLix.GUI.ViewModels;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitCommonUtils;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace Welvidor.BelviLix
{
  [Transaction(TransactionMode.Manual)]
  [Journaling(JournalingMode.NoCommandData)]
  [ARevDatasetDemand(true)]
  abstract public partial class CExtAddComponent : CExtAddProduct
  {
    protected ComponentInstallation m_instType;
    protected ComponentInstallStage m_stage;
    protected bool m_continueInstall;
    // Tool window
    private ToolWindow m_toolWnd = null;
    // Model associated with the tool window
    private CRevToolBarVM m_toolVM = null;
    private CRevDetailedElement m_targetElement = null; 
    private CRevCurveElement m_targetCurve = null;
    private XYZ m_targetPt = null;
    /// <summary>
    /// While this is null, auto size stays allowed; once set, its size lock decides allowAutoSize.
    /// </summary>
    private CRevComponent m_componentProduct = null;
    /// <summary>
    /// Replaces CExtAddProduct.finishCommand rather than extending it, so ending this command only
    /// removes the toolbar.
    /// </summary>
    private protected override void finishCommand()
    {
      removeToolbar();
    }
    abstract protected CRevElementFilter selectionFilter { get; }

    [return: MarshalAs(UnmanagedType.U1)]
    abstract protected bool getProductDetails(DimensionData size, CRevProduct pr);
    abstract protected String toolBarTemplate { get; }

    [return: MarshalAs(UnmanagedType.U1)]
    // Is it allowed to change the auto size value?
    private bool canChangeToAutoSize(object param)
    {
      return allowAutoSize;
    }

    // Is it allowed to change the auto size value?
    virtual protected bool allowAutoSize
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // No component yet means nothing is locked, so auto size is allowed. With a component, a
        // locked size (sizeLock true) gives false and an unlocked one gives true.
        if (m_componentProduct != null)
        {
          bool retValue = !m_componentProduct.sizeLock ? true : false;
          GC.KeepAlive(this);
          return retValue;
        }
        else
        {
          GC.KeepAlive(this);
          return true;
        }
      } 
    }

    virtual protected bool allowSmart
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Smart mode needs an active view that is a floor plan, a ceiling plan or a section. A
        // missing active view or any other type, such as a 3D view, gives false.
        if (m_uiDocument.ActiveView == null || (m_uiDocument.ActiveView.ViewType != ViewType.FloorPlan &&
           m_uiDocument.ActiveView.ViewType != ViewType.CeilingPlan && m_uiDocument.ActiveView.ViewType != ViewType.Section))
        {
          GC.KeepAlive(this);
          return false;
        }
        else
        {
          return true;
        }
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    // Is it possible to change the connection mode to smart
    private bool canChangeToSmart(object param)
    {
      return allowSmart;
    }
  }
}
