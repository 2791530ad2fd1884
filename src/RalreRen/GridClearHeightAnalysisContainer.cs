using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// A grid of square cells over a plan's rectangle. Each cell keeps its floor (bottom), the slab
    /// or roof above it (top) and the lowest obstacle found between them; its clear height is from
    /// its floor up to that obstacle, else up to its top.
    /// </summary>
    public class GridClearHeightAnalysisContainer
    {
        private readonly double m_gridSize;
        private readonly double m_minX, m_minY;
        private readonly int m_columns, m_rows;
        private readonly double[,] m_bottom, m_top, m_lowest;

        public GridClearHeightAnalysisContainer(Document document, double gridSize, double minX, double minY, double maxX, double maxY, double bottom, double top)
        {
            m_gridSize = gridSize;
            m_minX = minX;
            m_minY = minY;
            m_columns = Math.Max(1, (int)Math.Ceiling((maxX - minX) / gridSize - 1e-9));
            m_rows = Math.Max(1, (int)Math.Ceiling((maxY - minY) / gridSize - 1e-9));
            m_bottom = new double[m_columns, m_rows];
            m_top = new double[m_columns, m_rows];
            m_lowest = new double[m_columns, m_rows];
            for (int i = 0; i < m_columns; i++)
                for (int j = 0; j < m_rows; j++)
                {
                    m_bottom[i, j] = bottom;
                    m_top[i, j] = top;
                    m_lowest[i, j] = double.MaxValue;
                }
        }

        private XYZ centre(int i, int j) => new XYZ(m_minX + (i + 0.5) * m_gridSize, m_minY + (j + 0.5) * m_gridSize, 0);

        private static bool covers(BoundingBoxXYZ box, XYZ p) => p.X >= box.Min.X && p.X <= box.Max.X && p.Y >= box.Min.Y && p.Y <= box.Max.Y;

        /// <summary>
        /// The cells that the box covers in plan.
        /// </summary>
        private IEnumerable<(int i, int j)> cellsUnder(BoundingBoxXYZ box)
        {
            int i0 = Math.Max(0, (int)Math.Floor((box.Min.X - m_minX) / m_gridSize)), i1 = Math.Min(m_columns - 1, (int)Math.Floor((box.Max.X - m_minX) / m_gridSize));
            int j0 = Math.Max(0, (int)Math.Floor((box.Min.Y - m_minY) / m_gridSize)), j1 = Math.Min(m_rows - 1, (int)Math.Floor((box.Max.Y - m_minY) / m_gridSize));
            for (int i = i0; i <= i1; i++)
                for (int j = j0; j <= j1; j++)
                {
                    yield return (i, j);
                }
        }

        /// <summary>
        /// Sets each cell's bottom to the top of the floor under its centre and its top to the bottom
        /// of the floor or roof above it, a floor counting as under when its top is in the lower half
        /// of the cell's height range. Gives the lowest bottom and highest top; false when no cell
        /// changed.
        /// </summary>
        public bool UpdateBottomAndTopOffsetForGridByRoofAndFloor(List<BoundingBoxXYZ> roofBoxes, List<BoundingBoxXYZ> floorBoxes,
            Dictionary<double, Dictionary<string, Dictionary<string, BoundingBoxXYZ>>> riseFallFloors, ref double lowest, ref double highest)
        {
            bool changed = false;
            for (int i = 0; i < m_columns; i++)
                for (int j = 0; j < m_rows; j++)
                {
                    XYZ c = centre(i, j);
                    double middle = (m_bottom[i, j] + m_top[i, j]) / 2;
                    foreach (BoundingBoxXYZ floor in floorBoxes.Where(b => covers(b, c) && b.Max.Z <= middle))
                    {
                        changed |= floor.Max.Z > m_bottom[i, j] || floor.Max.Z < m_bottom[i, j];
                        m_bottom[i, j] = floor.Max.Z;
                    }
                    foreach (BoundingBoxXYZ slab in floorBoxes.Concat(roofBoxes).Where(b => covers(b, c) && b.Min.Z > middle && b.Min.Z < m_top[i, j]))
                    {
                        m_top[i, j] = slab.Min.Z;
                        changed = true;
                    }
                    lowest = Math.Min(lowest, m_bottom[i, j]);
                    highest = Math.Max(highest, m_top[i, j]);
                }
            return changed;
        }

        /// <summary>
        /// The box is an obstacle in the cells it covers where it stands above the floor and below
        /// the top less the ignored gap; a wall's is none, walls give the outline.
        /// </summary>
        public void UpdateGridClearHeightByAABB(Category category, BoundingBoxXYZ box, double ignoreTop)
        {
            if (category?.BuiltInCategory == BuiltInCategory.OST_Walls)
            {
                return;
            }
            foreach ((int i, int j) in cellsUnder(box))
            {
                lowerTo(i, j, box.Min.Z, ignoreTop);
            }
        }

        private void lowerTo(int i, int j, double z, double ignoreTop)
        {
            if (z >= m_bottom[i, j] - 1e-6 && z < m_top[i, j] - ignoreTop && z < m_lowest[i, j])
            {
                m_lowest[i, j] = z;
            }
        }

        /// <summary>
        /// An obstacle of any shape: in each cell it covers, its lowest point within the cell's
        /// column counts.
        /// </summary>
        public void UpdateGridClearHeightBySolids(List<Solid> solids, double ignoreTop)
        {
            foreach (Solid solid in solids)
            {
                foreach ((int i, int j) in cellsUnder(solid.GetBoundingBox()))
                {
                    XYZ c = centre(i, j);
                    Solid column = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>
                    {
                        RevitCommon.rectangle(c.X - m_gridSize / 2, c.Y - m_gridSize / 2, c.X + m_gridSize / 2, c.Y + m_gridSize / 2, m_bottom[i, j] - 1e-3)
                    }, XYZ.BasisZ, m_top[i, j] - m_bottom[i, j] + 1e-3);
                    Solid part = BooleanOperationsUtils.ExecuteBooleanOperation(solid, column, BooleanOperationsType.Intersect);
                    if (part.Volume > 1e-9)
                    {
                        lowerTo(i, j, part.GetBoundingBox().Min.Z, ignoreTop);
                    }
                }
            }
        }

        /// <summary>
        /// A flat square at the given height for each cell whose centre is inside the exterior walls
        /// (when there are any), under the colour of the band its clear height falls in.
        /// </summary>
        public void CreateGridSolids(List<Curve> exteriorWallCurves, List<ColorRegionData> regionValues, double height, ref Dictionary<ColorWithTransparency, List<Solid>> colorToSolids)
        {
            for (int i = 0; i < m_columns; i++)
                for (int j = 0; j < m_rows; j++)
                {
                    XYZ c = centre(i, j);
                    if (exteriorWallCurves != null && exteriorWallCurves.Count > 0 && !inside(c, exteriorWallCurves))
                    {
                        continue;
                    }
                    double clear = Math.Min(m_lowest[i, j], m_top[i, j]) - m_bottom[i, j];
                    ColorRegionData band = regionValues.FirstOrDefault(r => r.Contains(clear));
                    if (band == null)
                    {
                        continue;
                    }
                    if (!colorToSolids.TryGetValue(band.m_color, out List<Solid> solids))
                    {
                        colorToSolids[band.m_color] = solids = new List<Solid>();
                    }
                    solids.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>
                    {
                        RevitCommon.rectangle(c.X - m_gridSize / 2, c.Y - m_gridSize / 2, c.X + m_gridSize / 2, c.Y + m_gridSize / 2, height)
                    }, XYZ.BasisZ, 0.01));
                }
        }

        /// <summary>
        /// Whether a ray from the point in +X crosses the wall curves an odd number of times.
        /// </summary>
        private static bool inside(XYZ p, List<Curve> curves)
        {
            int crossings = 0;
            foreach (Curve curve in curves)
            {
                IList<XYZ> pts = curve.Tessellate();
                for (int k = 0; k + 1 < pts.Count; k++)
                {
                    XYZ a = pts[k], b = pts[k + 1];
                    if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (p.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                    {
                        crossings++;
                    }
                }
            }
            return crossings % 2 == 1;
        }
    }
}
