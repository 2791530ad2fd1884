/*
 * Holds the per-run state of the command that connects a device to a duct. It chooses the duct and
 * flex-duct types to use, derives the reference curve and connectors from the selected curve part
 * and the native connection hosts, and drives a modeless device connection window with a 3D
 * preview. init clears everything from a previous run, including the window, the view model and
 * the native host array. The window and preview callbacks send Esc to Revit to end the pick in
 * progress, so the command can react to a mode change, a close or a view change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.Common;
using Welvidor.Common.Data.ProductData;
using Welvidor.BelviLix.Common.Data;
using Welvidor.BelviLix.Common.Data.Serialization;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Features.Common.Data;
using Welvidor.BelviLix.Features.Common.Utils;
using Welvidor.BelviLix.GUI.Interfaces;
using Welvidor.BelviLix.GUI.Interop;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.BelviLix.ViewModels.Interfaces;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitAPI.Element;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
  [ARevDatasetDemand(false)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.UsingCommandData)]
  [Transaction(TransactionMode.Manual)]
  [CommandId(CommandId.CreateDuctConnection)]
  public partial class CExtDuctConnection : CExtSpecialConnections
  {
    private CRevDetailedElement m_selectedCurvePart;
    private CRevDuctType m_selectedCurveType;
    private CRevCurveElement m_midPointCurve;
    private unsafe CScRouteToTerminalDecorator* m_terminalWizard;
    private unsafe CScMultiTerminalWizard* m_multiTerminalWizard;
    private List<CRevDuctType> m_ductTypes;
    private List<CRevDuctType> m_flexDucts;
    private PreferredJunctionType m_newJunctionType;
    /// <summary>
    /// Static, so the curve type chosen in one run is offered first in the next run, as long as it
    /// is still a valid element of the document.
    /// </summary>
    private static CRevCurveType sm_lastUsedCurveType;
    bool m_selModeChange;
    static private int sm_lastUsedSelMode = 0;
    /// <summary>
    /// True when the user picked the middle of a curve. In that case reducerSpace returns 0 and
    /// getCurveData gives no curve connector.
    /// </summary>
    private bool m_isMiddleOfCurveSelected;
    DeviceConnectionWindow m_deviceWnd;
    DeviceConnectionVM m_deviceVm;
    bool m_closeRequested;
    bool m_okRequested;
    override protected unsafe void init()
    {
      m_isMiddleOfCurveSelected = false;
      m_midPointCurve = null;
      m_selectedCurvePart = null;
      m_selectedCurveType = null;
      m_closeRequested = false;
      m_deviceVm = null;
      m_ErrorMsg = string.Empty;

      if (m_deviceWnd != null)
      {
        (m_deviceWnd as IDisposable)?.Dispose();
        m_deviceWnd = null;
      }

      if (m_deviceVm != null)
      {
        (m_deviceVm as IDisposable)?.Dispose();
        m_deviceVm = null;
      }

      // The host array lives in native memory, so it is freed with CConnectionHostArray.delete.
      // The pointer is then set to null so that a later init does not free it a second time.
      if (m_hostArray != null)
      {
        CConnectionHostArray* ha = m_hostArray;

        if (ha != null)
          CConnectionHostArray.delete(ha);

        m_hostArray = null;
      }
    }

    private CExtSpecialConnections.StandardCommandEvents m_eventId;
    #region pulbic protected functions
    /// <summary>
    /// Elbow angles in degrees to use when no settings are stored: 15, 30, 45, 60 and 90. A new
    /// list is built on every get.
    /// </summary>
    override protected List<double> defaultStandardAngles
    {
      get
      {
        List<double> angles = null;
        angles = new List<double>();
        angles.Add(15d);
        angles.Add(30d);
        angles.Add(45d);
        angles.Add(60d);
        angles.Add(90d);

        return (angles);
      }
    }
    #endregion
    #region private properties - public members
    /// <summary>
    /// Reloads the host's device element by its id and returns the connector matching the id of the
    /// host's first connection. Returns null when the element id is 0.
    /// </summary>
    [IndexerName("deviceRefreshedConnector")]
    private unsafe CRevConnector this[CConnectionHost* host]
    {
      get
      {
        CRevElement element = null;
        element = deviceElement(host->hostId);

        if (element == null)
          return (null);

        CRevConnector deviceRefreshedConnector = element.endConnectors.connectorById((*host)[0]->id);
        return (deviceRefreshedConnector);
      }
    }
    [IndexerName("deviceRefreshedConnector")]
    private unsafe CRevConnector this[CConnectionId* id]
    {
      get
      {
        CRevElement element = null;
        element = deviceElement(id->elementId);

        if (element == null)
          return (null);

        CRevConnector deviceRefreshedConnector;
        deviceRefreshedConnector = null;
        deviceRefreshedConnector = element.endConnectors.connectorById(id->connectorId);
        return (deviceRefreshedConnector);
      }
    }
    #endregion
    #region private functions
    /// <summary>
    /// Fills m_ductTypes with the rectangular or the round duct types and then chooses
    /// m_selectedCurveType in this order. First is the last used type, if it is still valid and in
    /// the list. Next is the type of the reference curve, if that curve is a duct whose first end
    /// connector matches the shape of the series. Last is the first type in the list, which throws
    /// when the list is empty.
    /// </summary>
    private void fetchDuctSerieData(bool isRectSeries)
    {
      CRevCurveElement reference;
      reference = null;

      if (isRectSeries)
        m_ductTypes = CRevDuctType.ductTypes(m_document, BuiltInCategory.OST_DuctCurves, ConnectorProfileType.Rectangular);
      else
        m_ductTypes = CRevDuctType.ductTypes(m_document, BuiltInCategory.OST_DuctCurves, ConnectorProfileType.Round);

      if (sm_lastUsedCurveType != null)
      {
        bool curveTypeIsNull = sm_lastUsedCurveType.curveType is null;
        if (!curveTypeIsNull && sm_lastUsedCurveType.curveType.IsValidObject && CRevDocument.get(m_document).isValidElement(sm_lastUsedCurveType.curveType.Id))
        {
          foreach (CRevDuctType tmp in m_ductTypes)
          {
            if (tmp.curveType.Id == sm_lastUsedCurveType.curveType.Id)
            {
              m_selectedCurveType = tmp;
              break;
            }
          }
        }
      }

      if (m_selectedCurveType == null)
      {
        reference = referenceCurve();
        bool a = ((bool)reference && reference.category64 == (long)BuiltInCategory.OST_DuctCurves);

        if (a)
        {
          // Shape check, worked through: a round connector gives 0 and a rectangular series gives
          // 1. So a round duct is reused only for a round series (0 equals 0) and never for a
          // rectangular one (0 does not equal 1).
          int isConnectorType = reference.endConnectors.connectorAt(0).isRound() ? 0 : 1;
          bool isSeriesType = ((isRectSeries ? 1 : 0) != 0);

          if (isConnectorType == (isSeriesType ? 1 : 0))
          {
            m_selectedCurveType = (CRevDuctType)reference.curveType;
            return;
          }
        }
        m_selectedCurveType = m_ductTypes[0];
      }
    }
    private void fetchFlexDuctSerieData(bool isRectDevice)
    {
      if (isRectDevice)
        m_flexDucts = CRevDuctType.ductTypes(m_document, BuiltInCategory.OST_FlexDuctCurves, ConnectorProfileType.Rectangular);
      else
        m_flexDucts = CRevDuctType.ductTypes(m_document, BuiltInCategory.OST_FlexDuctCurves, ConnectorProfileType.Round);
    }
    /// <summary>
    /// Returns the length to leave for a reducer between the device connector and the reference
    /// curve, or 0 for a mid-curve pick or when no reducer is needed. For a fitting, the reference
    /// curve's type is asked using both connector sizes. For a curve, the selected curve type is
    /// asked, and the device size is swapped first when the curve's end connector is rectangular
    /// and isSimilar to the device connector.
    /// </summary>
    private double reducerSpace(CRevConnector deviceConn)
    {
      CRevCurveElement referenceCurve = null;
      double reducerSpace;
      CRevConnector referenceConn;

      referenceConn = null;

      if (m_isMiddleOfCurveSelected)
      {
        reducerSpace = 0;
        return (reducerSpace);
      }

      referenceCurve = this.referenceCurve();
      reducerSpace = 0;

      if (deviceConn.isReducerNeededWith(referenceCurve.endConnectors.connectorAt(0)))
      {
        if (m_selectedCurvePart.isFitting())
        {
          reducerSpace = referenceCurve.curveType.maxReducerSpace(deviceConn.size, referenceCurve.endConnectors.connectorAt(0).size);
        }
        else
        {
          DimensionData size = deviceConn.size;
          referenceConn = referenceCurve.endConnectors.connectorAt(0);

          if (!referenceConn.isRound() && referenceConn.isSimilar(deviceConn))
            size.Swap();

          reducerSpace = m_selectedCurveType.maxReducerSpace(size, referenceCurve);
        }
      }

      return (reducerSpace);
    }


    /// <summary>
    /// Marks a change of selection mode, sends Esc so the pending Revit pick ends, and gives focus
    /// back to Revit.
    /// </summary>
    void onSelectionModeChange(object param)
    {
      m_selModeChange = true;
      CRevUtil.sendEscToRevit();
      CRevUtil.setFocusToRevit();
    }
    void onUserClose(object param)
    {
      // Clearing the flag before sending Esc is what tells a close apart from a mode change.
      m_selModeChange = false;
      CRevUtil.sendEscToRevit();
    }

    /// <summary>
    /// Always sets the reference curve. The curve connector is set only for a pick at the end of a
    /// plain curve, by the id of the first connection of the selected-curve-part host. A fitting or
    /// mid-curve pick gives null, and when no such host exists the passed-in value is left
    /// unchanged. Always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool getCurveData(ref CRevCurveElement referenceCurve, ref CRevConnector curveConnector)
    {
      referenceCurve = this.referenceCurve();

      if (m_selectedCurvePart.isFitting() || m_isMiddleOfCurveSelected)
      {
        curveConnector = null;
      }
      else
      {
        CConnectionHost* curvePartHost = this.curvePartHost();

        if (curvePartHost != null)
        {
          int curvePartConnectorId = (*curvePartHost)[0]->id;
          curveConnector = referenceCurve.endConnectors.connectorById(curvePartConnectorId);
        }
      }

      return (true);
    }
    /// <summary>
    /// Id 0 means there is no device element, so null is returned. Any other id gets a new wrapper
    /// on each call.
    /// </summary>
    private CRevElement deviceElement(long id)
    {
      if (id == 0)
        return (null);
      CRevElement element = new CRevElement(m_document, ElemId.Create(id));
      return (element);
    }
    /// <summary>
    /// Returns the first host in m_hostArray that is, or contains, a selected-curve-part host, or
    /// null. m_hostArray must already be set.
    /// </summary>
    private unsafe CConnectionHost* curvePartHost()
    {
      CConnectionHost* host = null;

      for (int i = 0; i < m_hostArray->CObjArray.numberOfItems; ++i)
      {
        host = m_hostArray->itemAs(i);

        if (host != null && (host->isConnectionHost(CConnectionHost.hostTypeKinds.CONNECT_SELECTED_CURVE_PART) || host->hasConnectionHost(CConnectionHost.hostTypeKinds.CONNECT_SELECTED_CURVE_PART)))
          return host;
      }

      return (null);
    }
    /// <summary>
    /// Skips connectors that are no longer valid objects and stops at the first one that belongs to
    /// an MEP system, taking that system's type id.
    /// </summary>
    private void getDeviceSystemType(List<CRevConnector> deviceConnectors, ElementId systemTypeId)
    {
      CRevConnector conn = null;
      systemTypeId = null;

      foreach (var c in deviceConnectors)
      {
        conn = c;
        if (!conn.connector.IsValidObject)
        {
          continue;
        }

        if (conn.connector.MEPSystem != null)
        {
          systemTypeId = conn.connector.MEPSystem.GetTypeId();
          break;
        }
      }
    }
    /// <summary>
    /// The device counts as rectangular as soon as any host has a refreshed connector that is not
    /// round. For example, one round and one rectangular connector give true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe bool isRectDevice(CConnectionHostArray* hostArray)
    {
      CRevConnector conn = null;

      for (int i = 0; i < hostArray->CObjArray.numberOfItems; i++)
      {
        conn = this[hostArray->itemAs(i)];

        if ((bool)conn && conn.isRound() == false)
        {
          return true;
        }
      }

      return false;
    }


    /// <summary>
    /// For a fitting, returns the curve next to it from fittingNeighbourCurve. Otherwise casts the
    /// selected part itself, which throws InvalidCastException if that part is not a curve element.
    /// </summary>
    CRevCurveElement referenceCurve()
    {
      CRevCurveElement referenceCurve = null;
      referenceCurve = null;

      if (m_selectedCurvePart.isFitting())
      {
        referenceCurve = CRevConnectionUtils.fittingNeighbourCurve(m_selectedCurvePart);
      }
      else
      {
        referenceCurve = (CRevCurveElement)m_selectedCurvePart;
      }
      return (referenceCurve);
    }
    /// <summary>
    /// The first call creates the window and view model, wires up their callbacks, and builds a
    /// temporary 3D preview boxed around the selected part. It then shows the window modeless with
    /// a position shared through m_VmId. Later calls only refresh the angle list and clear the
    /// section box elements. Both paths copy m_ErrorMsg into the view model and clear its warning.
    /// </summary>
    void showAndUpdateWindow(DeviceConnectionModelData modelData)
    {
      WindowConfiguration conf = null;

      if (m_deviceWnd is null)
      {
        m_deviceWnd = new DeviceConnectionWindow();

        m_deviceWnd.CancelAction = OnWindowClosed;
        m_deviceWnd.OkAction = OnOkClicked;
        m_deviceVm = new DeviceConnectionVM(modelData);
        m_deviceVm.ConfChanged += OnConfChanged;
        m_deviceVm.AngleChanged += OnAngleChanged;

        m_previewController = new CRevPreviewControl(m_document, m_deviceWnd, m_deviceVm.PreviewVm, true);
        m_previewController.createTemporary3DView();
        m_previewController.createViewList(ElementIter.ViewInstances(m_document, BuiltInCategory.OST_Views, ViewType.ThreeD));
        m_previewController.previewCategories = getPreviewCategories();
        m_previewController.sectionBoxElements.Clear();
        m_previewController.sectionBoxElements.Add(m_selectedCurvePart.element);

        conf = WindowConfiguration.Create(m_deviceVm, m_VmId, WindowConfigurationFLags.UseSharedPositionFlag);
        WindowManager.Instance.ShowModelessWindow(m_deviceWnd, conf);

        m_deviceVm.PreviewVm.ViewChanged += onViewChanged;
        m_previewController.delayedPreviewLoaded += onPreviewLoaded;
        m_previewController.initViewForConnectionTool();
      }
      else
      {
        // previous angle has to be selected still if it's available in the values of this connector device

        if(m_deviceVm is not null)
          m_deviceVm.UpdateAngleList(modelData.Angles);

        m_previewController.sectionBoxElements.Clear();
      }

      if(m_deviceVm is not null)
      {
        m_deviceVm.ErrorMsg = m_ErrorMsg;
        m_deviceVm.WarningMsg = string.Empty;
      }
    }
    void onViewChanged(object param, EventArgs e)
    {
      // Records the view change as the pending event before Esc ends the current pick.
      m_eventId = StandardCommandEvents.viewChanged;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }
    #endregion

    static private string m_VmId;
    /// <summary>
    /// Creates one id per loaded class, so every window of this command uses the same configuration
    /// id.
    /// </summary>
    static CExtDuctConnection()
    {
      Guid guid = Guid.NewGuid();
      m_VmId = guid.ToString();
    }

    private string m_ErrorMsg;

    ConnectionToolSettings m_connectionSettings;
    /// <summary>
    /// Get returns the cached settings when there are any. Otherwise it reads them from document
    /// storage under DeviceConnectionSettings, or returns new settings with the default angles when
    /// nothing is stored; settings read this way are not cached. Set saves the value to the
    /// document first and then fills the cache.
    /// </summary>
    protected override ConnectionToolSettings connectionSettings
    {
      get
      {
        ConnectionToolSettings ctSettings = null;

        if (m_connectionSettings is not null)
        {
          return m_connectionSettings;
        }

        ctSettings = CRevConnectionUtils.readConnectionToolSettings(m_document, DataStorageNames.DeviceConnectionSettings);

        if (ctSettings == null)
        {
          ctSettings = new ConnectionToolSettings();
          ctSettings.ElbowAnglesDoubleList = defaultStandardAngles;
        }
        return (ctSettings);
      }
      set
      {
        CRevConnectionUtils.saveConnectionToolSettings(m_document, DataStorageNames.DeviceConnectionSettings, value);

        if (m_connectionSettings is null)
          m_connectionSettings = new ConnectionToolSettings();
        else
          m_connectionSettings.Clear();

        // Only the elbow angles are copied into the cache, so a later get returns settings that
        // carry just these angles.
        m_connectionSettings.ElbowAngles.AddRange(value.ElbowAngles);
      }
    }
  }
}
