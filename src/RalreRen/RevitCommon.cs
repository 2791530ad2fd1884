using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Clipper2Lib;

namespace RalreRen
{
    /// <summary>
    /// Model helpers of the clash and clearance tools: boxes in host coordinates, levels and view
    /// ranges, region outlines cut by floors, and what kind of element an element is.
    /// </summary>
    public static class RevitCommon
    {
        /// <summary>
        /// The key of the host project among the link instances' unique ids.
        /// </summary>
        public const string CurrentProjectId = "CurrentProject";

        /// <summary>
        /// Builder's work openings are generic model families whose name starts so.
        /// </summary>
        private const string BuildersworkOpeningFamilyPrefix = "BelviLix Builderswork Opening";

        /// <summary>
        /// Support and hanger families are mechanical equipment families whose name starts so.
        /// </summary>
        private const string SupportAndHangerFamilyPrefix = "BelviLix Support";

        // Polygon outlines are cut in units of 1/1000 ft.
        private const double ClipScale = 1000.0;

        public static BoundingBoxXYZ MergeBoundingBox(BoundingBoxXYZ a, BoundingBoxXYZ b)
        {
            if (a == null || b == null)
            {
                return a ?? b;
            }
            return CalculateTotalBoundingBox(new List<BoundingBoxXYZ> { a, b });
        }

        /// <summary>
        /// The box around all the boxes; null when there are none.
        /// </summary>
        public static BoundingBoxXYZ CalculateTotalBoundingBox(List<BoundingBoxXYZ> boxes)
        {
            boxes = boxes.Where(b => b != null).ToList();
            if (boxes.Count == 0)
            {
                return null;
            }
            return new BoundingBoxXYZ
            {
                Min = new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), boxes.Min(b => b.Min.Z)),
                Max = new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), boxes.Max(b => b.Max.Z))
            };
        }

        private static BoundingBoxXYZ boxOfPoints(IEnumerable<XYZ> points)
        {
            List<XYZ> list = points.ToList();
            return list.Count == 0 ? null : CalculateTotalBoundingBox(new List<BoundingBoxXYZ> { new BoundingBoxXYZ
            {
                Min = new XYZ(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                Max = new XYZ(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z))
            } });
        }

        /// <summary>
        /// The extent of the box's eight corners after the transform.
        /// </summary>
        public static void GetBoundingBoxCoor(BoundingBoxXYZ box, Transform transform, ref XYZ min, ref XYZ max)
        {
            List<XYZ> corners = new List<XYZ>();
            foreach (double x in new[] { box.Min.X, box.Max.X })
                foreach (double y in new[] { box.Min.Y, box.Max.Y })
                    foreach (double z in new[] { box.Min.Z, box.Max.Z })
                    {
                        corners.Add(transform.OfPoint(new XYZ(x, y, z)));
                    }
            BoundingBoxXYZ b = boxOfPoints(corners);
            min = b.Min;
            max = b.Max;
        }

        /// <summary>
        /// The element's box in host coordinates; null when it has none.
        /// </summary>
        public static BoundingBoxXYZ ElementBoundingBox(Element element, Transform linkTransform)
        {
            BoundingBoxXYZ box = element?.get_BoundingBox(null);
            if (box == null || linkTransform == null || linkTransform.IsIdentity)
            {
                return box;
            }
            XYZ min = box.Min, max = box.Max;
            GetBoundingBoxCoor(box, linkTransform, ref min, ref max);
            return new BoundingBoxXYZ { Min = min, Max = max };
        }

        public static BoundingBoxXYZ CalculateBoundingBoxForCurves(List<Curve> curves)
        {
            return boxOfPoints(curves.SelectMany(c => c.Tessellate()));
        }

        /// <summary>
        /// The box of the element's solids and meshes after the transform; null without geometry.
        /// </summary>
        public static BoundingBoxXYZ CalculateBoundingBoxBySolidAndMesh(Element element, Transform transform)
        {
            List<Solid> solids = new List<Solid>();
            List<Mesh> meshes = new List<Mesh>();
            GetElementGeometrysByRevit(element, solids, meshes);
            List<XYZ> points = new List<XYZ>();
            foreach (Solid solid in solids)
            {
                BoundingBoxXYZ b = solid.GetBoundingBox();
                XYZ min = b.Min, max = b.Max;
                GetBoundingBoxCoor(b, transform, ref min, ref max);
                points.Add(min);
                points.Add(max);
            }
            points.AddRange(meshes.SelectMany(m => m.Vertices).Select(transform.OfPoint));
            return boxOfPoints(points);
        }

        /// <summary>
        /// The element's solids with a volume and its meshes, those of nested instances included.
        /// </summary>
        public static void GetElementGeometrysByRevit(Element element, List<Solid> solids, List<Mesh> meshes)
        {
            if (element == null)
            {
                return;
            }
            collectGeometry(element.get_Geometry(new Options()), solids, meshes);
        }

        private static void collectGeometry(IEnumerable<GeometryObject> geometry, List<Solid> solids, List<Mesh> meshes)
        {
            foreach (GeometryObject item in geometry)
            {
                if (item is Solid solid && solid.Volume > 0)
                {
                    solids.Add(solid);
                }
                else if (item is Mesh mesh)
                {
                    meshes.Add(mesh);
                }
                else if (item is GeometryInstance instance)
                {
                    collectGeometry(instance.GetInstanceGeometry(), solids, meshes);
                }
            }
        }

        /// <summary>
        /// The levels by elevation, lowest first.
        /// </summary>
        public static List<Level> GetLevelListSortedByHeight(Document document, ClearanceSettingData settings)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.ProjectElevation).ToList();
        }

        /// <summary>
        /// A plan's height range: from its level up to the next level; false for a view without a
        /// level. The top of the highest level's plan is the level plus its view range's top.
        /// </summary>
        public static bool GetBottomAndTopOffsetForViewFromLevelList(View view, List<Level> levels, ref double bottom, ref double top)
        {
            Level level = view.GenLevel;
            if (level == null || levels == null)
            {
                return false;
            }
            bottom = level.ProjectElevation;
            double floor = bottom;
            Level above = levels.FirstOrDefault(l => l.ProjectElevation > floor + 1e-9);
            double upper = 0, lower = 0;
            GetViewPlanRange(view.Document, view as ViewPlan, ref upper, ref lower);
            top = above != null ? above.ProjectElevation : upper;
            return top > bottom;
        }

        /// <summary>
        /// The heights of a plan's view range: its top and its bottom planes.
        /// </summary>
        public static void GetViewPlanRange(Document document, ViewPlan viewPlan, ref double upper, ref double lower)
        {
            PlanViewRange range = viewPlan.GetViewRange();
            upper = planHeight(document, range, PlanViewPlane.TopClipPlane);
            lower = planHeight(document, range, PlanViewPlane.BottomClipPlane);
        }

        private static double planHeight(Document document, PlanViewRange range, PlanViewPlane plane)
        {
            Level level = document.GetElement(range.GetLevelId(plane)) as Level;
            return (level?.ProjectElevation ?? 0) + range.GetOffset(plane);
        }

        /// <summary>
        /// The location curves of the exterior walls, in host coordinates, of the projects analysed
        /// that reach into the box.
        /// </summary>
        public static List<Curve> GetExteriorWallCurves(Document document, List<string> projects, View view, BoundingBoxXYZ wallsBox, BoundingBoxXYZ gridBox,
            ref List<GridClearHeightAnalysisContainer> containers)
        {
            List<Curve> curves = new List<Curve>();
            foreach (KeyValuePair<string, KeyValuePair<Document, Transform>> doc in documents(document, projects))
            {
                foreach (Wall wall in new FilteredElementCollector(doc.Value.Key).OfClass(typeof(Wall)).Cast<Wall>())
                {
                    BoundingBoxXYZ box = ElementBoundingBox(wall, doc.Value.Value);
                    if (wall.WallType?.Function != WallFunction.Exterior || !(wall.Location is LocationCurve lc) || box == null || gridBox == null
                        || box.Max.X < gridBox.Min.X || box.Min.X > gridBox.Max.X || box.Max.Y < gridBox.Min.Y || box.Min.Y > gridBox.Max.Y)
                    {
                        continue;
                    }
                    curves.Add(lc.Curve.CreateTransformed(doc.Value.Value));
                }
            }
            return curves;
        }

        /// <summary>
        /// The host and its loaded links, by project id, that the list names (all without a list).
        /// </summary>
        internal static Dictionary<string, KeyValuePair<Document, Transform>> documents(Document document, List<string> projects)
        {
            Dictionary<string, KeyValuePair<Document, Transform>> docs = new Dictionary<string, KeyValuePair<Document, Transform>>
            {
                { CurrentProjectId, new KeyValuePair<Document, Transform>(document, Transform.Identity) }
            };
            foreach (RevitLinkInstance link in new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>())
            {
                if (link.GetLinkDocument() != null)
                {
                    docs.Add(link.UniqueId, new KeyValuePair<Document, Transform>(link.GetLinkDocument(), link.GetTotalTransform()));
                }
            }
            return docs.Where(d => projects == null || projects.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value);
        }

        /// <summary>
        /// A filter of the rooms, spaces and filled regions of the given categories.
        /// </summary>
        public static ElementFilter CreateClearanceElementsFilter(Document document, List<BuiltInCategory> categories)
        {
            return new LogicalAndFilter(new ElementMulticategoryFilter(categories),
                new ElementMulticlassFilter(new List<Type> { typeof(Room), typeof(Space), typeof(FilledRegion) }));
        }

        public static bool IsRegionObjectForClearanceCheck(Element element)
        {
            return element is Room || element is Space || element is FilledRegion || element is Floor;
        }

        /// <summary>
        /// A room or space that is not placed or not enclosed (it has no area).
        /// </summary>
        public static bool IsRoomSpaceDeleted(SpatialElement element)
        {
            return element != null && (element.Location == null || element.Area <= 0);
        }

        /// <summary>
        /// An element to analyse: in the phase's model, not demolished when checkPhase is set.
        /// </summary>
        public static bool IsMcObjcetUseIn(Document document, Element element, bool checkPhase)
        {
            Parameter demolished = element.LookupParameter("Phase Demolished");
            return !checkPhase || demolished == null || demolished.AsElementId() == ElementId.InvalidElementId;
        }

        /// <summary>
        /// A floor whose top stands above or below the level, by at most the given rise or fall,
        /// but not at it.
        /// </summary>
        public static bool IsRiseOrFallFloor(double levelHeight, double floorTop, double highestRise, double lowestFall)
        {
            double d = floorTop - levelHeight;
            return (d > 1e-4 && d <= highestRise) || (d < -1e-4 && -d <= lowestFall);
        }

        /// <summary>
        /// A floor with a slope.
        /// </summary>
        public static bool IsSlopeFloor(Floor floor, Transform linkTransform)
        {
            Parameter slope = floor.LookupParameter("Slope");
            return slope != null && Math.Abs(slope.AsDouble()) > 1e-9;
        }

        public static bool IsMEPElement(Element element)
        {
            List<ClashDiscipline> disciplines = element.Category == null ? null : RevitCategory.GetDisciplineListByCategory((BuiltInCategory)element.Category.Id.Value);
            return disciplines != null && disciplines.Any(d => d == ClashDiscipline.Ventilation || d == ClashDiscipline.Piping || d == ClashDiscipline.Electrical);
        }

        public static bool IsMEPSegmentOrFabricationPartSegment(Element element)
        {
            return element is MEPCurve || (element is FabricationPart part && part.IsAStraight());
        }

        /// <summary>
        /// The categories whose elements get builder's work openings where they pass walls and slabs.
        /// </summary>
        public static bool IsEnableBuildersworkOpenings(int categoryId)
        {
            switch ((BuiltInCategory)categoryId)
            {
                case BuiltInCategory.OST_DuctCurves: case BuiltInCategory.OST_DuctFitting: case BuiltInCategory.OST_DuctAccessory:
                case BuiltInCategory.OST_PipeCurves: case BuiltInCategory.OST_PipeFitting: case BuiltInCategory.OST_PipeAccessory:
                case BuiltInCategory.OST_CableTray: case BuiltInCategory.OST_CableTrayFitting: case BuiltInCategory.OST_Conduit: case BuiltInCategory.OST_ConduitFitting:
                    return true;
            }
            return false;
        }

        public static bool IsMagiBuildersworkOpeningsCategroy(BuiltInCategory category)
        {
            return category == BuiltInCategory.OST_GenericModel;
        }

        public static bool IsMagiBuildersworkOpeningsType(FamilySymbol symbol)
        {
            return symbol.FamilyName.StartsWith(BuildersworkOpeningFamilyPrefix, StringComparison.Ordinal);
        }

        public static bool IsMagiBuildersworkOpenings(FamilyInstance instance)
        {
            return instance.Symbol != null && IsMagiBuildersworkOpeningsType(instance.Symbol);
        }

        public static bool IsBelviLixSH(FamilySymbol symbol)
        {
            return symbol.FamilyName.StartsWith(SupportAndHangerFamilyPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// An element brought in from IFC: it keeps its IFC GUID.
        /// </summary>
        public static bool IsIFCModel(Element element)
        {
            return !string.IsNullOrEmpty(element.LookupParameter("IfcGUID")?.AsString());
        }

        public static bool IsIFCOpening(Element element)
        {
            return element.LookupParameter("IfcExportAs")?.AsString() == "IfcOpeningElement";
        }

        public static bool IsIFCPort(Element element)
        {
            return element.LookupParameter("IfcExportAs")?.AsString() == "IfcDistributionPort";
        }

        /// <summary>
        /// The outline of a room, space, filled region or floor in host coordinates: its boundary
        /// loops, else its box's rectangle at its bottom.
        /// </summary>
        public static IList<CurveLoop> GetTargetRegionProfiles_WithLink(Element region, Transform linkTransform)
        {
            IList<CurveLoop> loops = (region as FilledRegion)?.GetBoundaries();
            if (loops == null || loops.Count == 0)
            {
                BoundingBoxXYZ box = region.get_BoundingBox(null);
                if (box == null)
                {
                    return null;
                }
                loops = new List<CurveLoop> { rectangle(box.Min.X, box.Min.Y, box.Max.X, box.Max.Y, box.Min.Z) };
            }
            return loops.Select(l => CurveLoop.CreateViaTransform(l, linkTransform ?? Transform.Identity)).ToList();
        }

        internal static CurveLoop rectangle(double x0, double y0, double x1, double y1, double z)
        {
            XYZ a = new XYZ(x0, y0, z), b = new XYZ(x1, y0, z), c = new XYZ(x1, y1, z), d = new XYZ(x0, y1, z);
            return CurveLoop.Create(new List<Curve> { Line.CreateBound(a, b), Line.CreateBound(b, c), Line.CreateBound(c, d), Line.CreateBound(d, a) });
        }

        /// <summary>
        /// The floor's outline inside the region.
        /// </summary>
        public static List<CurveLoop> GetBoundaryOfFloorCutByRegion(Floor floor, Transform floorTransform, IList<CurveLoop> regionProfiles, Element region, Transform regionTransform)
        {
            IList<CurveLoop> floorProfiles = GetTargetRegionProfiles_WithLink(floor, floorTransform);
            return clip(floorProfiles, regionProfiles, ClipType.Intersection, floorProfiles.First().First().GetEndPoint(0).Z);
        }

        /// <summary>
        /// The floor's outline less the floors of the same level that stand higher than it.
        /// </summary>
        public static List<CurveLoop> GetBoundaryOfFloorCutByHigherFloors(string linkId, string floorId, BoundingBoxXYZ floorBox, List<CurveLoop> profiles, BoundingBoxXYZ regionBox,
            Dictionary<string, Dictionary<string, BoundingBoxXYZ>> levelFloors, Dictionary<string, KeyValuePair<Document, Transform>> documents)
        {
            List<CurveLoop> higher = new List<CurveLoop>();
            foreach (KeyValuePair<string, Dictionary<string, BoundingBoxXYZ>> link in levelFloors)
            {
                if (!documents.TryGetValue(link.Key, out KeyValuePair<Document, Transform> doc))
                {
                    continue;
                }
                foreach (KeyValuePair<string, BoundingBoxXYZ> other in link.Value)
                {
                    if (other.Value.Max.Z > floorBox.Max.Z + 1e-4 && doc.Key.GetElement(other.Key) is Floor f)
                    {
                        higher.AddRange(GetTargetRegionProfiles_WithLink(f, doc.Value));
                    }
                }
            }
            return higher.Count == 0 || profiles == null || profiles.Count == 0 ? profiles : clip(profiles, higher, ClipType.Difference, floorBox.Max.Z);
        }

        /// <summary>
        /// The region's outline less the floors grouped with it.
        /// </summary>
        public static List<CurveLoop> GetBoundaryOfRegionCutByFloor(IList<CurveLoop> regionProfiles, Element region, Transform regionTransform, Dictionary<Element, Transform> floors)
        {
            List<CurveLoop> floorProfiles = floors.SelectMany(f => GetTargetRegionProfiles_WithLink(f.Key, f.Value)).ToList();
            return clip(regionProfiles, floorProfiles, ClipType.Difference, regionProfiles.First().First().GetEndPoint(0).Z);
        }

        private static List<CurveLoop> clip(IList<CurveLoop> subject, IList<CurveLoop> clipLoops, ClipType type, double z)
        {
            Func<IList<CurveLoop>, PathsD> paths = loops => new PathsD(loops.Select(l => new PathD(l.SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1))
                .Select(p => new PointD(p.X * ClipScale, p.Y * ClipScale)))));
            PathsD result = Clipper.BooleanOp(type, paths(subject), paths(clipLoops), FillRule.NonZero);
            List<CurveLoop> loops = new List<CurveLoop>();
            foreach (PathD path in result)
            {
                List<XYZ> pts = path.Select(p => new XYZ(p.x / ClipScale, p.y / ClipScale, z)).ToList();
                List<Curve> curves = new List<Curve>();
                for (int i = 0; i < pts.Count; i++)
                {
                    if (pts[i].DistanceTo(pts[(i + 1) % pts.Count]) > 1e-6)
                    {
                        curves.Add(Line.CreateBound(pts[i], pts[(i + 1) % pts.Count]));
                    }
                }
                if (curves.Count >= 3)
                {
                    loops.Add(CurveLoop.Create(curves));
                }
            }
            return loops;
        }
    }
}
