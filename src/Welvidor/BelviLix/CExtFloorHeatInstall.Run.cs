using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    public unsafe partial class CExtFloorHeatInstall
    {
        /// <summary>
        /// The user picks the manifold; the tool window then chooses the dataset's circuit type and
        /// how the area is picked, and a circuit is installed in each area picked, a flex pipe of
        /// the project's first flex pipe type from the manifold's next free supply to its return,
        /// until Esc, the window is closed or the manifold has no free pair left.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            List<string> circuits = CMrvFHCircuits.read(m_rdocument.datasetProject());
            FlexPipeType pipeType = new FilteredElementCollector(m_document).OfClass(typeof(FlexPipeType)).Cast<FlexPipeType>().FirstOrDefault();
            if (circuits.Count == 0 || pipeType == null)
            {
                TaskDialog.Show("BelviLix", "The dataset has no floor heat circuits (FloorHeatCircuits.txt), or the project no flex pipe type.");
                return false;
            }
            Reference picked = m_uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(CRevFloorHeatManifold.isManifold), "Select the floor heat manifold");
            m_fhPointData = new CRevFloorHeatManifold((FamilyInstance)m_document.GetElement(picked));
            m_viewCs = CGmCoordSystem.create();
            CGmPoint origin;
            CGmVector right, up;
            View view = m_document.ActiveView;
            Module1.GmCoordSystemSet(m_viewCs, Module1.GmPointInit(&origin, 0, 0, mm(view.GenLevel?.Elevation ?? 0)), vector(&right, view.RightDirection), vector(&up, view.UpDirection));

            CRevFloorHeatInstallVM vm = new CRevFloorHeatInstallVM(circuits) { SelectionModeChanged = onSelectionModeChange };
            m_toolWnd = new FloorHeatInstallWindow { CancelAction = onUserClose };
            WindowManager.Instance.ShowModelessWindow(m_toolWnd, WindowConfiguration.Create(vm, "FloorHeatInstall"));
            int installed = 0;
            try
            {
                while (m_fhPointData.hasFreeCircuit && m_toolWnd.IsVisible)
                {
                    try
                    {
                        if (!pickArea(vm.PickRectangle))
                        {
                            break;
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException) when (m_selModeChange)
                    {
                        m_selModeChange = false;
                        continue;
                    }
                    installed += install(vm.SelectedCircuit.Description, pipeType) ? 1 : 0;
                }
            }
            finally
            {
                m_toolWnd.CancelAction = null;
            }
            return installed > 0;
        }

        /// <summary>
        /// The area, in the view's coordinates in millimetres: a picked rectangle along the view's
        /// axes, or the outline through the points picked until Esc. False when Esc or closing the
        /// window ends the tool instead.
        /// </summary>
        private bool pickArea(bool rectangle)
        {
            freeArea();
            m_areaPoints_mm = CGmPointArray.create();
            if (rectangle)
            {
                PickedBox box;
                try
                {
                    box = m_uiDocument.Selection.PickBox(PickBoxStyle.Enclosing, "Pick the floor heat area");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException) when (!m_selModeChange)
                {
                    return false;
                }
                CGmPoint min = toView(box.Min), max = toView(box.Max);
                foreach (double[] corner in new[] { new[] { min.m_x, min.m_y }, new[] { max.m_x, min.m_y }, new[] { max.m_x, max.m_y }, new[] { min.m_x, max.m_y } })
                {
                    CGmPoint point;
                    Module1.GmPointArrayAppend(m_areaPoints_mm, Module1.GmPointInit(&point, corner[0], corner[1], 0));
                }
                return true;
            }
            while (true)
            {
                XYZ point;
                try
                {
                    point = m_uiDocument.Selection.PickPoint("Pick the floor heat area's next corner, Esc to end");
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException) when (!m_selModeChange)
                {
                    return Module1.GmPointArrayCount(m_areaPoints_mm) >= 3 && m_toolWnd.IsVisible;
                }
                CGmPoint corner = toView(point);
                Module1.GmPointArrayAppend(m_areaPoints_mm, &corner);
            }
        }

        /// <summary>
        /// Lays a circuit of the type over the picked area and draws it, joined to the manifold's
        /// free supply and return, in one transaction; false when the area is too small for it.
        /// </summary>
        private bool install(string circuitType, FlexPipeType pipeType)
        {
            Connector supply = m_fhPointData.supply, back = m_fhPointData.returnConnector;
            CGmPoint supply_mm = toView(supply.Origin), return_mm = toView(back.Origin);
            if (m_circuit != null)
            {
                CMrvFloorHeatCircuit.delete(m_circuit);
            }
            m_circuit = CMrvFloorHeatCircuit.create(circuitType);
            if (!CMrvFloorHeatCircuit.layout(m_circuit, m_areaPoints_mm, &supply_mm, &return_mm))
            {
                TaskDialog.Show("BelviLix", "The area is too small for the circuit's pipe spacing.");
                return false;
            }
            List<XYZ> points = new List<XYZ>();
            for (int i = 0; i < Module1.GmPointArrayCount(m_circuit->m_path); i++)
            {
                CGmPoint point;
                Module1.GmPointFromCoordSystem(Module1.GmPointArrayGetAt(m_circuit->m_path, &point, i), m_viewCs);
                points.Add(new XYZ(point.m_x / 304.8, point.m_y / 304.8, point.m_z / 304.8));
            }
            using (Transaction transaction = new Transaction(m_document, "Floor Heat Install"))
            {
                transaction.Start();
                FlexPipe pipe = drawFlexPipe(pipeType, points);
                pipe.ConnectorManager.Lookup(0).ConnectTo(supply);
                pipe.ConnectorManager.Lookup(1).ConnectTo(back);
                updateInstallationCodes(new List<Autodesk.Revit.DB.Element> { pipe });
                transaction.Commit();
            }
            return true;
        }

        /// <summary>
        /// A model point in the view's coordinates, in millimetres.
        /// </summary>
        private CGmPoint toView(XYZ point)
        {
            CGmPoint local;
            Module1.GmPointToCoordSystem(Module1.GmPointInit(&local, mm(point.X), mm(point.Y), mm(point.Z)), m_viewCs);
            return local;
        }

        private void freeArea()
        {
            if (m_areaPoints_mm != null)
            {
                CGmPointArray.delete(m_areaPoints_mm);
                m_areaPoints_mm = null;
            }
        }

        private static CGmVector* vector(CGmVector* vector, XYZ direction)
        {
            return Module1.GmVectorInit(vector, direction.X, direction.Y, direction.Z);
        }

        private static double mm(double feet)
        {
            return feet * 304.8;
        }
    }
}
