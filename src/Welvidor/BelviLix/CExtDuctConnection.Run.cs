using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Common.Data;
using Welvidor.BelviLix.Features.Common.Utils;

namespace Welvidor.BelviLix
{
  public partial class CExtDuctConnection
  {
    /// <summary>
    /// The selection loop: the user picks the device (or, with Several devices, the devices) and
    /// the duct or duct fitting to connect to; the window then offers the elbow angles the
    /// connection can be made with. A change of the selection mode, or of the window's choices
    /// while picking, starts the picks again. OK ends the loop with the hosts; closing the window or
    /// Esc in Revit ends the command.
    /// </summary>
    protected override unsafe CConnectionHostArray* askHosts(CConnectionHostArray* hosts)
    {
      while (true)
      {
        try
        {
          pickHosts();
          showAndUpdateWindow(modelData());
          m_deviceVm.SelectionModeChanged = onSelectionModeChange;
          if (waitForWindow())
            return m_hostArray;
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException) when (!m_closeRequested && (m_selModeChange || m_eventId != StandardCommandEvents.none))
        {
          m_eventId = StandardCommandEvents.none;
        }
        if (m_selModeChange)
        {
          m_selModeChange = false;
          sm_lastUsedSelMode = m_deviceVm.MultipleDevices ? 1 : 0;
        }
      }
    }

    /// <summary>
    /// The settings of the window's angle; false when the devices can be connected at none.
    /// </summary>
    protected override unsafe bool askSettings(CRouteSettings* settings)
    {
      routeSettings(settings, m_deviceVm.SelectedAngle);
      return m_deviceVm.Angles.Count > 0;
    }

    /// <summary>
    /// The route-to-terminal decorator for one device, the multi terminal wizard for several; the
    /// wizards made before are freed.
    /// </summary>
    protected override unsafe CRouteWizard* createRouteWizard()
    {
      freeWizards();
      if (sm_lastUsedSelMode == 1)
      {
        m_multiTerminalWizard = CScMultiTerminalWizard.create();
        return &m_multiTerminalWizard->CRouteWizard;
      }
      m_terminalWizard = CScRouteToTerminalDecorator.create();
      return &m_terminalWizard->CRouteWizard;
    }

    /// <summary>
    /// Draws each device's route in one transaction, with the window's duct type, flex duct and
    /// junction; a junction goes into the piece of the picked duct that holds its point.
    /// </summary>
    protected override unsafe bool drawRoute(CRouteArray* routes)
    {
      CRevCurveElement reference = null;
      CRevConnector curveConnector = null;
      getCurveData(ref reference, ref curveConnector);
      Connector end = m_selectedCurvePart.isFitting() ? m_selectedCurvePart.endConnectors.connectorById((*m_hostArray->itemAs(0))[0]->id).connector : curveConnector?.connector;
      long flexType = m_deviceVm.SelectedFlexDuctType?.Id ?? -1;
      Curve line = ((LocationCurve)reference.curve.Location).Curve;
      line = Line.CreateBound(line.GetEndPoint(0), line.GetEndPoint(1));
      List<MEPCurve> pieces = new List<MEPCurve> { reference.curve };
      using (Transaction transaction = new Transaction(m_document, "Duct Connection"))
      {
        transaction.Start();
        for (int i = 0; i < routes->numberOfItems; i++)
        {
          CRoute* route = routes->items + i;
          XYZ[] points = Enumerable.Range(0, 4).Select(k => new XYZ(route->points[3 * k], route->points[3 * k + 1], route->points[3 * k + 2])).ToArray();
          CConnectionHost* host = deviceHost(route->hostId);
          MEPCurve piece = pieces.FirstOrDefault(p => ((LocationCurve)p.Location).Curve.Distance(points[0]) < 1e-6) ?? reference.curve;
          List<Element> made = CRevDeviceConnection.draw(points, this[host].connector, piece, end, m_selectedCurveType.curveType.Id, new ElementId(flexType), m_newJunctionType);
          pieces.AddRange(made.OfType<Duct>().Where(d => line.Distance(((LocationCurve)d.Location).Curve.GetEndPoint(0)) < 1e-6 && line.Distance(((LocationCurve)d.Location).Curve.GetEndPoint(1)) < 1e-6));
        }
        transaction.Commit();
      }
      return routes->numberOfItems > 0;
    }

    /// <summary>
    /// The duct type drawn with is the one offered first in the next run.
    /// </summary>
    protected override void postOperations()
    {
      sm_lastUsedCurveType = m_selectedCurveType;
    }

    /// <summary>
    /// Closes the window, deletes the temporary preview view and frees the hosts and wizards.
    /// </summary>
    private protected override unsafe void finishCommand()
    {
      if (m_deviceWnd != null)
        closeWindow();
      if (m_previewController != null)
      {
        using (Transaction transaction = new Transaction(m_document, "Preview"))
        {
          transaction.Start();
          m_previewController.finishPreview();
          transaction.Commit();
        }
        m_previewController = null;
      }
      if (m_hostArray != null)
      {
        CConnectionHostArray.delete(m_hostArray);
        m_hostArray = null;
      }
      freeWizards();
      base.finishCommand();
    }

    /// <summary>
    /// Closes the window without its closing being read as the user's.
    /// </summary>
    private void closeWindow()
    {
      m_deviceWnd.CancelAction = null;
      if (m_deviceWnd.IsVisible)
        m_deviceWnd.Close();
    }

    /// <summary>
    /// The picks of the devices and the duct part, in the host array: the duct part first (a curve's
    /// line, or the open end picked near: a curve's within a third of its length, a fitting's free
    /// connector), then each device's free duct connector, connected to the duct part. Several
    /// devices are always connected into a duct's line.
    /// </summary>
    private unsafe void pickHosts()
    {
      if (m_hostArray != null)
      {
        CConnectionHostArray.delete(m_hostArray);
        m_hostArray = null;
      }
      bool multiple = sm_lastUsedSelMode == 1;
      ISelectionFilter deviceFilter = new ElementPredicateFilter(e => freeConnector(e) != null);
      List<Autodesk.Revit.DB.Element> devices = (multiple ? m_uiDocument.Selection.PickObjects(ObjectType.Element, deviceFilter, "Select the devices to connect")
        : new List<Reference> { m_uiDocument.Selection.PickObject(ObjectType.Element, deviceFilter, "Select the device to connect") }).Select(m_document.GetElement).ToList();
      Reference picked = multiple ? m_uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(e => e is Duct), "Select the duct to connect to")
        : m_uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(isCurvePart), "Select the duct or duct fitting to connect to");
      Autodesk.Revit.DB.Element part = m_document.GetElement(picked);
      m_selectedCurvePart = part is MEPCurve ? new CRevCurveElement(part) : new CRevDetailedElement(part);
      Connector end = CRevElement.connectors(part).Where(c => c.ConnectorType == ConnectorType.End && !c.IsConnected).OrderBy(c => c.Origin.DistanceTo(picked.GlobalPoint)).FirstOrDefault();
      if (!m_selectedCurvePart.isFitting() && (multiple || end == null || end.Origin.DistanceTo(picked.GlobalPoint) > ((LocationCurve)part.Location).Curve.Length / 3))
        end = null;
      m_isMiddleOfCurveSelected = end == null;
      m_midPointCurve = m_isMiddleOfCurveSelected ? (CRevCurveElement)m_selectedCurvePart : null;

      m_hostArray = CConnectionHostArray.create(devices.Count + 1);
      CConnectionHost* terminal = m_hostArray->itemAs(m_hostArray->CObjArray.numberOfItems++);
      terminal->kind = CConnectionHost.hostTypeKinds.CONNECT_SELECTED_CURVE_PART;
      terminal->connectors[0] = end?.Id ?? -1;
      Curve line = m_isMiddleOfCurveSelected ? ((LocationCurve)part.Location).Curve : Line.CreateBound(end.Origin, end.Origin.Add(end.CoordinateSystem.BasisZ));
      setLine(terminal, line.GetEndPoint(0), line.GetEndPoint(1));
      foreach (Autodesk.Revit.DB.Element device in devices)
      {
        Connector connector = freeConnector(device);
        CConnectionHost* host = m_hostArray->itemAs(m_hostArray->CObjArray.numberOfItems++);
        host->kind = CConnectionHost.hostTypeKinds.CONNECT_DEVICE;
        host->hostId = device.Id.Value;
        host->connectors[0] = connector.Id;
        host->size = Math.Max(connector.Radius * 2, Math.Max(connector.Width, connector.Height));
        setLine(host, connector.Origin, connector.Origin.Add(connector.CoordinateSystem.BasisZ));
        host->connectionHost = terminal;
      }

      m_selectedCurveType = null;
      bool isRect = isRectDevice(m_hostArray);
      fetchDuctSerieData(isRect);
      fetchFlexDuctSerieData(isRect);
      if (m_deviceVm == null)
        m_newJunctionType = (m_selectedCurveType.curveType as DuctType)?.PreferredJunctionType ?? PreferredJunctionType.Tee;
    }

    /// <summary>
    /// What the window offers: the settings' elbow angles at which the wizard reaches every device,
    /// the duct and flex duct types of the devices' profile; without an angle the window tells so.
    /// </summary>
    private unsafe DeviceConnectionModelData modelData()
    {
      DeviceConnectionModelData data = new DeviceConnectionModelData();
      data.DuctTypes = m_ductTypes.Select(t => (ElementType)t.curveType).ToList();
      data.SelectedDuctType = m_selectedCurveType.curveType.Id;
      data.FlexDuctTypes = m_flexDucts.Select(t => (ElementType)t.curveType).ToList();
      data.JunctionType = m_newJunctionType;
      data.MultipleDevices = sm_lastUsedSelMode == 1;
      int devices = m_hostArray->CObjArray.numberOfItems - 1;
      foreach (double angle in connectionSettings.ElbowAnglesDoubleList)
      {
        CRouteSettings settings;
        routeSettings(&settings, angle);
        if (CRouteWizard.route(createRouteWizard(), m_hostArray, &settings)->numberOfItems == devices)
          data.Angles.Add(angle);
      }
      m_ErrorMsg = data.Angles.Count == 0 ? "The devices can't be connected to the picked duct part with the elbow angles of the settings." : string.Empty;
      return data;
    }

    /// <summary>
    /// The route settings at the angle: into the duct's line, or from the open end keeping the
    /// first device's reducer space.
    /// </summary>
    private unsafe void routeSettings(CRouteSettings* settings, double angle)
    {
      *settings = default(CRouteSettings);
      settings->angle = angle;
      settings->junction = m_isMiddleOfCurveSelected;
      settings->reducerSpace = m_isMiddleOfCurveSelected ? 0 : reducerSpace(this[m_hostArray->itemAs(1)]);
    }

    /// <summary>
    /// Waits in Revit while the window is open and does what it asks; true on OK, false when the
    /// selection mode changes. Closing the window, or Esc in Revit, cancels.
    /// </summary>
    private bool waitForWindow()
    {
      while (true)
      {
        bool escaped = false;
        try
        {
          m_uiDocument.Selection.PickBox(PickBoxStyle.Directional);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
          escaped = true;
        }
        if (m_okRequested)
          return true;
        if (m_closeRequested)
          throw new Autodesk.Revit.Exceptions.OperationCanceledException();
        if (m_selModeChange)
          return false;
        StandardCommandEvents commandEvent = m_eventId;
        m_eventId = StandardCommandEvents.none;
        if (commandEvent == StandardCommandEvents.viewChanged)
        {
          m_previewController.saveViewSettings();
          m_previewController.initViewForConnectionTool();
        }
        else if (commandEvent == StandardCommandEvents.previewLoaded)
        {
          using (Transaction transaction = new Transaction(m_document, "Preview"))
          {
            transaction.Start();
            m_previewController.ZoomLastSettings();
            transaction.Commit();
          }
        }
        else if (commandEvent != StandardCommandEvents.none)
        {
          m_selectedCurveType = m_ductTypes.FirstOrDefault(t => t.curveType.Id.Value == m_deviceVm.SelectedDuctType?.Id) ?? m_selectedCurveType;
          m_newJunctionType = m_deviceVm.JunctionType;
          showAndUpdateWindow(modelData());
        }
        else if (escaped)
          throw new Autodesk.Revit.Exceptions.OperationCanceledException();
      }
    }

    private unsafe CConnectionHost* deviceHost(long id)
    {
      for (int i = 0; i < m_hostArray->CObjArray.numberOfItems; i++)
      {
        if (m_hostArray->itemAs(i)->hostId == id)
          return m_hostArray->itemAs(i);
      }
      return null;
    }

    private static unsafe void setLine(CConnectionHost* host, XYZ start, XYZ end)
    {
      XYZ[] points = { start, end };
      for (int i = 0; i < 2; i++)
      {
        host->line[3 * i] = points[i].X;
        host->line[3 * i + 1] = points[i].Y;
        host->line[3 * i + 2] = points[i].Z;
      }
    }

    /// <summary>
    /// A device's free duct connector: an unconnected HVAC end connector of a family instance that
    /// is not a fitting; null when it has none.
    /// </summary>
    private static Connector freeConnector(Autodesk.Revit.DB.Element element)
    {
      if (!(element is FamilyInstance instance) || instance.MEPModel is MechanicalFitting)
        return null;
      return CRevElement.connectors(element).FirstOrDefault(c => c.Domain == Domain.DomainHvac && c.ConnectorType == ConnectorType.End && !c.IsConnected);
    }

    /// <summary>
    /// A duct, or a duct fitting with a free connector and a duct joined to it.
    /// </summary>
    private static bool isCurvePart(Autodesk.Revit.DB.Element element)
    {
      CRevDetailedElement part = new CRevDetailedElement(element);
      return element is Duct || (element.Category?.Id.Value == (long)BuiltInCategory.OST_DuctFitting && part.isFitting()
        && CRevElement.connectors(element).Any(c => !c.IsConnected) && CRevConnectionUtils.fittingNeighbourCurve(part) != null);
    }

    /// <summary>
    /// The preview shows the ductwork and its devices.
    /// </summary>
    private static List<BuiltInCategory> getPreviewCategories()
    {
      return new List<BuiltInCategory> { BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_FlexDuctCurves, BuiltInCategory.OST_DuctFitting,
        BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_MechanicalEquipment };
    }

    private unsafe void freeWizards()
    {
      if (m_terminalWizard != null)
      {
        Module1.clearWizardRouteArray(&m_terminalWizard->CRouteWizard);
        System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)m_terminalWizard);
        m_terminalWizard = null;
      }
      if (m_multiTerminalWizard != null)
      {
        Module1.clearWizardRouteArray(&m_multiTerminalWizard->CRouteWizard);
        System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)m_multiTerminalWizard);
        m_multiTerminalWizard = null;
      }
    }

    private void OnWindowClosed(object param)
    {
      m_closeRequested = true;
      onUserClose(param);
    }

    private void OnOkClicked(object param)
    {
      m_okRequested = true;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }

    private void OnConfChanged(object param, EventArgs e)
    {
      notify(StandardCommandEvents.confChanged);
    }

    private void OnAngleChanged(object param, EventArgs e)
    {
      notify(StandardCommandEvents.angleChanged);
    }

    private void onPreviewLoaded(object param, EventArgs e)
    {
      notify(StandardCommandEvents.previewLoaded);
    }

    /// <summary>
    /// Records the event and cancels the pending pick so the command loop handles it.
    /// </summary>
    private void notify(StandardCommandEvents commandEvent)
    {
      m_eventId = commandEvent;
      CRevUtil.setFocusToRevit();
      CRevUtil.sendEscToRevit();
    }
  }
}
