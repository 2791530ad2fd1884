using System.Collections.Generic;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Electrical.Element;

namespace Welvidor.BelviLix.Electrical.RiserDiagram
{
  /// <summary>
  /// Lays out the panel networks of a riser or ELV diagram
  /// </summary>
  public static class DiagramBuilder
  {
    /// <summary>
    /// A network for each main panel, laid out side by side from the settings' start point, two
    /// gaps apart
    /// </summary>
    /// <param name="mainPanels">The main panels</param>
    /// <param name="settings">The settings; its start point moves on with each network</param>
    /// <returns>The diagram, ready to draw</returns>
    public static Diagram Build(IEnumerable<ElectricalPanel> mainPanels, Settings settings)
    {
      Diagram diagram = new Diagram();
      bool isELV = settings.ELVDiagramType != TypeOfELVSchematic.NotELVSchematic;
      foreach (ElectricalPanel mainPanel in mainPanels)
      {
        ShematicPanelNetwork network = new ShematicPanelNetwork(mainPanel, settings);
        if (isELV)
        {
          network.SetSymbols();
          network.MainPanel.SchematicSymbol = settings.SchematicSymbols.SymbolByProduct(mainPanel.Instance.Symbol.Id);
        }

        network.AddExtraSlots(settings);
        if (isELV)
        {
          network.UpdateDeviceCircuitLocation();
          network.ShiftDevicesByFirst();
        }

        diagram.AddFigure(network);
        BoundingBoxUV box = new BoundingBoxUV(settings.DefaultMainPanelStartX, settings.DefaultMainPanelStartY, settings.DefaultMainPanelStartX, settings.DefaultMainPanelStartY);
        network.BoundingBoxDown(network.RootItem, box);
        settings.DefaultMainPanelStartX = box.Max.U + 2 * settings.DefaultCircuitGap;
      }

      return diagram;
    }
  }
}
