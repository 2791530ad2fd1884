/*
 * Places a test grid of pipe elbows on a level. The constructor fixes the document, elbow type,
 * level and a base point at the level's elevation. install takes sizes from the first segment rule
 * of the pipe type's routing preferences and opens one transaction for the whole grid. It passes
 * each cell to installCell, which wraps that cell's pipes and elbow in its own subtransaction so
 * that a failing cell rolls back alone. The results land in m_gridItems, one list per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Welvidor.RevitAPI.Common;

namespace Welvidor.BelviLix.Developer
{
    partial class CRevLevelInstallGrid
    {
        /// <summary>
        /// The grid of an elbow type on the level, its first cell at the base point.
        /// </summary>
        public CRevLevelInstallGrid(Document document, FamilySymbol elbowType, XYZ basePoint, Level level)
        {
            m_document = document;
            m_familySym = elbowType;
            m_baseLevel = level;
            // The grid lies at the level's elevation, falling back to the picked point's Z when no
            // level is given.
            m_baseXYZ = new XYZ(basePoint.X, basePoint.Y, level?.Elevation ?? basePoint.Z);
            // Each cell is 10 by 10 in Revit's internal units (feet).
            m_cellBoxSize = new XYZ(10, 10, 0);
        }

        /// <summary>
        /// Installs the elbow in a cell for each size of the pipe type that routes with it and each
        /// angle, a row an angle: two pipes of the size meeting at the angle, joined by the elbow.
        /// A cell that fails is rolled back and marked so. False when no pipe type routes with the elbow.
        /// </summary>
        public bool install(List<double> angles)
        {
            CRevCurveType type = pipeCurveType(new DimensionData());
            RoutingPreferenceManager preferences = type?.curveType.RoutingPreferenceManager;
            // Only the first segment rule is read, and its sizes become the grid's sizes.
            PipeSegment segment = preferences != null && preferences.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments) > 0
                ? m_document.GetElement(preferences.GetRule(RoutingPreferenceRuleGroupType.Segments, 0).MEPPartId) as PipeSegment : null;
            if (segment == null)
            {
                return false;
            }
            m_productDataSource = new CRevProductDataSource(segment.GetSizes().Select(s => s.NominalDiameter).ToList(), angles);
            ElementId systemTypeId = new FilteredElementCollector(m_document).OfClass(typeof(PipingSystemType)).FirstElementId();
            m_gridItems = new List<List<CRevLevelInstallGridItem>>();
            using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74561, "Install Grid")))
            {
                transaction.Start();
                foreach (List<Tuple<double, double>> row in m_productDataSource.sizesAndAnglesGrid)
                {
                    List<CRevLevelInstallGridItem> items = new List<CRevLevelInstallGridItem>();
                    foreach (Tuple<double, double> sizeAndAngle in row)
                    {
                        // items.Count is the number of cells already placed in this row, e.g. the
                        // third cell of the second row sits at base + (20, 10, 0).
                        XYZ corner = m_baseXYZ.Add(new XYZ(items.Count * m_cellBoxSize.X, m_gridItems.Count * m_cellBoxSize.Y, 0));
                        items.Add(installCell(type, systemTypeId, sizeAndAngle, corner));
                    }
                    m_gridItems.Add(items);
                }
                transaction.Commit();
            }
            return true;
        }

        private CRevLevelInstallGridItem installCell(CRevCurveType type, ElementId systemTypeId, Tuple<double, double> sizeAndAngle, XYZ corner)
        {
            CRevLevelInstallGridItem item = new CRevLevelInstallGridItem { sizeAndAngle = sizeAndAngle, installResult = InstallResult.Failed };
            // Converts degrees to radians, e.g. 90 gives π/2.
            double angle = sizeAndAngle.Item2 * Math.PI / 180;
            // The second pipe leaves the corner at the cell's angle for a third of the cell width
            // (10/3, about 3.33), e.g. straight along +Y for 90.
            XYZ end = corner.Add(new XYZ(Math.Cos(angle), Math.Sin(angle), 0).Multiply(m_cellBoxSize.X / 3));
            using (SubTransaction cell = new SubTransaction(m_document))
            {
                cell.Start();
                try
                {
                    // The first pipe runs along +X into the corner, so both pipes meet there at
                    // the given angle.
                    Pipe first = Pipe.Create(m_document, systemTypeId, type.curveType.Id, m_baseLevel.Id, corner.Subtract(new XYZ(m_cellBoxSize.X / 3, 0, 0)), corner);
                    Pipe second = Pipe.Create(m_document, systemTypeId, type.curveType.Id, m_baseLevel.Id, corner, end);
                    foreach (Pipe pipe in new[] { first, second })
                    {
                        pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(sizeAndAngle.Item1);
                    }
                    item.element = new CRevElement(m_document.Create.NewElbowFitting(first.ConnectorManager.Lookup(1), second.ConnectorManager.Lookup(0)));
                    item.installResult = InstallResult.Success;
                    cell.Commit();
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException)
                {
                    // Rolling back removes only this cell's pipes, the item stays Failed and the
                    // outer transaction goes on; only Revit API exceptions are caught here.
                    cell.RollBack();
                }
            }
            return item;
        }

        private void destroy()
        {
        }
    }
}
