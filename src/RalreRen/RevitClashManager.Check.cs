using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;

namespace RalreRen
{
    /// <summary>
    /// The rest of the clash manager: the clash check itself, the clearance of regions, and sloped
    /// elements in the grid clearance analysis.
    /// </summary>
    public partial class RevitClashManager
    {
        /// <summary>
        /// The server that draws over the view, null when nothing was drawn there.
        /// </summary>
        public RevitDirectContext3DRenderingServer GetDrawingServer(View view)
        {
            return m_viewIdAndD3DServerIdMap.TryGetValue(view.Id, out Guid id) ? DirectContext3DServerUtils.GetDirectContext3DServer(id) : null;
        }

        /// <summary>
        /// The elements that the clash check reads: of the setting's projects and categories, those
        /// given (all when none are), sorted into sources and targets, each with its solids and
        /// tolerances; they are the database's first pass. With bDetect it then finds the clashes:
        /// a source and a target whose solids overlap deeper than the larger hard clash tolerance
        /// clash hard; without that, they clash soft when their boxes meet once grown by the soft
        /// clash distances. With bDraw the clashes' overlaps are drawn red in the views checked in.
        /// bRealTime turns real time checking on or off.
        /// </summary>
        public void UpdateDatabase(Document document, Dictionary<string, HashSet<string>> dicLinkIdToElementIds, bool bDetect, bool bshowMessage, bool bDraw, bool bRealTime)
        {
            m_curDoc = document;
            int docCode = document.GetHashCode();
            if (!m_docToClashDB.TryGetValue(docCode, out ClashDatabase db))
            {
                m_docToClashDB.Add(docCode, db = new ClashDatabase());
            }
            m_clashSettingData.SetRealTimeON(docCode, bRealTime);
            TreeFilterCollector treeFilterCollector = m_clashSettingData.GetTreeFilterCollector(docCode);
            List<ElementFilter> categoryFilters = GetCategoryFilterByTreeFilter(m_clashSettingData.GetCategoriesByTreeFilter(treeFilterCollector));
            if (categoryFilters == null || categoryFilters.Count == 0)
            {
                categoryFilters = m_allCategoryFilterList.Values.ToList();
            }

            db.m_broadphaseInterface.clear();
            db.m_clashes.Clear();
            Dictionary<string, KeyValuePair<Document, Transform>> documents = RevitCommon.documents(document, m_clashSettingData.GetProjectsByTreeFilter(treeFilterCollector));
            ProgressManager.GetInstance().ProgressAddNewRange(documents.Count, ProgressRatioForSearching);
            foreach (KeyValuePair<string, KeyValuePair<Document, Transform>> project in documents)
            {
                if (project.Key != RevitCommon.CurrentProjectId)
                {
                    UpdateLinkTransformBak(docCode, project.Key, project.Value.Value);
                }
                HashSet<string> given = null;
                if (dicLinkIdToElementIds != null && !dicLinkIdToElementIds.TryGetValue(project.Key, out given))
                {
                    continue;
                }
                foreach (Element ele in new FilteredElementCollector(project.Value.Key).WhereElementIsNotElementType().WherePasses(new LogicalOrFilter(categoryFilters)))
                {
                    ClashObject obj = readClashObject(ele, project.Key, project.Value.Value, treeFilterCollector, given);
                    if (obj != null)
                    {
                        db.m_broadphaseInterface.add(obj);
                    }
                }
                ProgressManager.GetInstance().ProgressIncrementStable();
            }

            if (bDetect)
            {
                List<ClashResult> candidates = db.m_broadphaseInterface.candidatePairs().ToList();
                ProgressManager.GetInstance().ProgressAddNewRange(candidates.Count, bDraw ? ProgressRatioForDetectingWithDrawing : ProgressRatioForDetectingWithoutDrawing);
                foreach (ClashResult pair in candidates)
                {
                    if (isClash(pair))
                    {
                        db.m_clashes.Add(pair);
                    }
                    ProgressManager.GetInstance().ProgressIncrementStable();
                }
            }
            if (bDraw)
            {
                drawClashes(document, db);
            }
            if (bshowMessage && db.m_broadphaseInterface.count == 0)
            {
                TaskDialog.Show("BelviLix", "There are no elements to check for clashes.");
            }
        }

        private ClashObject readClashObject(Element ele, string linkId, Transform linkTrans, TreeFilterCollector treeFilterCollector, HashSet<string> given)
        {
            if (given != null && !given.Contains(ele.UniqueId))
            {
                return null;
            }
            bool bSource = false, bTarget = false;
            if (!FilterElementBySelection(treeFilterCollector, ele, ref bSource, ref bTarget) || !FilterElementBySystem(treeFilterCollector, ele)
                || !FilterElementByPipeSize(ele) || !FilterElementByConduitSize(ele) || !FilterElementByClosedworksetOption(ele, m_curDoc))
            {
                return null;
            }
            List<Solid> solids = hostSolids(ele, linkTrans);
            if (solids.Count == 0)
            {
                return null;
            }
            ClashObject obj = new ClashObject
            {
                m_linkId = linkId, m_uniqueId = ele.UniqueId, m_elementId = ElemId.GetValue(ele.Id), m_solids = solids, m_isSource = bSource, m_isTarget = bTarget,
                m_description = (ele.Category != null ? ele.Category.Name + ": " : "") + ele.Name + " (" + ElemId.ValueToStr(ele.Id) + ")",
                m_box = RevitCommon.CalculateTotalBoundingBox(solids.Select(s => s.GetBoundingBox()).ToList())
            };
            GetHardClashTolerance(ele, ref obj.m_hardTolerance);
            GetSoftClashTolerance(ele, ref obj.m_softWidth, ref obj.m_softTop, ref obj.m_softBottom);
            return obj;
        }

        /// <summary>
        /// The element's solids in host coordinates.
        /// </summary>
        private static List<Solid> hostSolids(Element ele, Transform linkTrans)
        {
            List<Solid> solids = new List<Solid>();
            RevitCommon.GetElementGeometrysByRevit(ele, solids, new List<Mesh>());
            return linkTrans == null || linkTrans.IsIdentity ? solids : solids.Select(s => SolidUtils.CreateTransformed(s, linkTrans)).ToList();
        }

        /// <summary>
        /// Hard: the overlap of the solids is deeper, in its thinnest direction, than the larger hard
        /// clash tolerance; its depth is kept. Soft: else the boxes meet grown by the soft distances.
        /// </summary>
        private static bool isClash(ClashResult pair)
        {
            double depth = 0;
            foreach (Solid a in pair.m_source.m_solids)
            {
                foreach (Solid b in pair.m_target.m_solids)
                {
                    Solid overlap = BooleanOperationsUtils.ExecuteBooleanOperation(a, b, BooleanOperationsType.Intersect);
                    if (overlap.Volume > 1e-9)
                    {
                        BoundingBoxXYZ box = overlap.GetBoundingBox();
                        depth = Math.Max(depth, Math.Min(box.Max.X - box.Min.X, Math.Min(box.Max.Y - box.Min.Y, box.Max.Z - box.Min.Z)));
                    }
                }
            }
            pair.m_depth = depth;
            pair.m_isHard = depth > Math.Max(pair.m_source.m_hardTolerance, pair.m_target.m_hardTolerance);
            bool soft = pair.m_source.m_softWidth + pair.m_source.m_softTop + pair.m_source.m_softBottom + pair.m_target.m_softWidth + pair.m_target.m_softTop + pair.m_target.m_softBottom > 0;
            return pair.m_isHard || soft;
        }

        private void drawClashes(Document document, ClashDatabase db)
        {
            List<Solid> overlaps = db.m_clashes.Where(c => c.m_isHard).SelectMany(c => c.m_source.m_solids.SelectMany(a => c.m_target.m_solids
                .Select(b => BooleanOperationsUtils.ExecuteBooleanOperation(a, b, BooleanOperationsType.Intersect)))).Where(s => s.Volume > 0).ToList();
            List<View> views = GetRealTimeViews(document);
            ProgressManager.GetInstance().ProgressAddNewRange(views.Count, ProgressRatioForDrawing);
            foreach (View view in views)
            {
                RevitDirectContext3DRenderingServer server = GetDrawingServer(view);
                if (server == null)
                {
                    server = DirectContext3DServerUtils.AddDirectContext3DServer(null, view);
                    m_viewIdAndD3DServerIdMap[view.Id] = server.GetServerId();
                }
                server.DrawSolids(overlaps, new ColorWithTransparency(255, 0, 0, 0));
                ProgressManager.GetInstance().ProgressIncrementStable();
            }
        }

        /// <summary>
        /// The clearance of the regions analysed, with the given ones added: each region is grouped
        /// with the raised and lowered floors in it, and its clear height is from its bottom up to
        /// the lowest obstacle (an element of the clearance categories) that stands over its outline
        /// below its top less the ignored gap, else up to its top. The heights go to
        /// regionClearanceHeight, and to updatedRegionEles the obstacles lower than the height the
        /// region must keep clear (its own, else the setting's); regions that are gone go to
        /// deletedObjIdDictionary, new ones to addedObjIdDictionary.
        /// </summary>
        public void UpdateDatabase_ClearanceHeight(UIDocument uiDoc, Dictionary<string, HashSet<string>> newRegions, bool bshowMessage,
            Dictionary<string, List<string>> addedObjIdDictionary, Dictionary<string, List<string>> deletedObjIdDictionary, Dictionary<string, List<string>> updatedRegionEles,
            ref Dictionary<string, Dictionary<string, double>> regionClearanceHeight, IProgressOperation progress)
        {
            Document doc = uiDoc.Document;
            m_curDoc = doc;
            int docCode = doc.GetHashCode();
            if (!m_docToClashDB.TryGetValue(docCode, out ClashDatabase db))
            {
                m_docToClashDB.Add(docCode, db = new ClashDatabase());
            }
            if (progress != null)
            {
                SetProgressOperation(progress);
            }
            BelviLixClashDetection.ClearanceAnalysisContainer container = db.m_clearanceAnalysisContainer;
            foreach (KeyValuePair<string, HashSet<string>> link in newRegions ?? new Dictionary<string, HashSet<string>>())
            {
                HashSet<string> known = container.getAllObjectIdsInDraw().TryGetValue(link.Key, out HashSet<string> k) ? k : new HashSet<string>();
                addTo(addedObjIdDictionary, link.Key, link.Value.Where(id => !known.Contains(id)));
            }
            container.addObjectsInDraw(newRegions ?? new Dictionary<string, HashSet<string>>());
            InitialDocumentPublicData_Clearance(doc, null, null);
            CalculateRegionGroups_ClearanceHeight(doc, null, db, null, null, null);

            ClearanceConfigureData config = m_clearanceSettingData.GetConfigureData(docCode);
            TreeFilterCollector treeFilterCollector = m_clearanceSettingData.GetTreeFilterCollector(docCode);
            List<string> projects = m_clearanceSettingData.GetProjectsByTreeFilter(treeFilterCollector);
            List<ElementFilter> categoryFilters = GetCategoryFilterByTreeFilter_Clearance(m_clearanceSettingData.GetTargetCategoriesByTreeFilter(treeFilterCollector));
            if (categoryFilters == null || categoryFilters.Count == 0)
            {
                categoryFilters = m_allCategoryFilterList_Clearance.Values.ToList();
            }
            Dictionary<string, KeyValuePair<Document, Transform>> documents = RevitCommon.documents(doc, null);
            List<KeyValuePair<string, Element>> obstacles = RevitCommon.documents(doc, projects).SelectMany(d => new FilteredElementCollector(d.Value.Key)
                .WhereElementIsNotElementType().WherePasses(new LogicalOrFilter(categoryFilters)).Select(e => new KeyValuePair<string, Element>(d.Key, e))).ToList();

            regionClearanceHeight = regionClearanceHeight ?? new Dictionary<string, Dictionary<string, double>>();
            ProgressManager.GetInstance().ProgressAddNewRange(container.getAllObjectIdsInDraw().Sum(l => l.Value.Count), 1.0);
            foreach (KeyValuePair<string, HashSet<string>> link in container.getAllObjectIdsInDraw())
            {
                documents.TryGetValue(link.Key, out KeyValuePair<Document, Transform> regionDoc);
                foreach (string regionId in link.Value.ToList())
                {
                    Element region = regionDoc.Key?.GetElement(regionId);
                    IList<CurveLoop> profile = region == null ? null : (IList<CurveLoop>)container.getElementProfile(link.Key, regionId) ?? RevitCommon.GetTargetRegionProfiles_WithLink(region, regionDoc.Value);
                    BoundingBoxXYZ box = RevitCommon.ElementBoundingBox(region, regionDoc.Value);
                    if (profile == null || profile.Count == 0 || box == null || (region is SpatialElement spatial && RevitCommon.IsRoomSpaceDeleted(spatial)))
                    {
                        link.Value.Remove(regionId);
                        addTo(deletedObjIdDictionary, link.Key, new[] { regionId });
                        continue;
                    }
                    double bottom = box.Min.Z, top = region is Floor || region is FilledRegion ? regionTop(doc, bottom) : box.Max.Z;
                    Solid space = GeometryCreationUtilities.CreateExtrusionGeometry(profile.Select(l => CurveLoop.CreateViaTransform(l, Transform.CreateTranslation(new XYZ(0, 0, bottom - l.First().GetEndPoint(0).Z)))).ToList(), XYZ.BasisZ, top - bottom);
                    Dictionary<string, double> lows = new Dictionary<string, double>();
                    foreach (KeyValuePair<string, Element> obstacle in obstacles)
                    {
                        if (obstacle.Value.Id == region.Id || obstacle.Value is Floor && RevitCommon.ElementBoundingBox(obstacle.Value, documents[obstacle.Key].Value).Max.Z <= bottom + 1e-6)
                        {
                            continue;
                        }
                        foreach (Solid solid in hostSolids(obstacle.Value, documents[obstacle.Key].Value))
                        {
                            Solid part = BooleanOperationsUtils.ExecuteBooleanOperation(solid, space, BooleanOperationsType.Intersect);
                            double low = part.Volume > 1e-9 ? part.GetBoundingBox().Min.Z : double.MaxValue;
                            if (low < top - config.m_ignoreHeightForClearance)
                            {
                                lows[obstacle.Value.UniqueId] = Math.Min(low, lows.TryGetValue(obstacle.Value.UniqueId, out double l) ? l : double.MaxValue);
                            }
                        }
                    }
                    double clear = (lows.Count > 0 ? lows.Values.Min() : top) - bottom;
                    if (!regionClearanceHeight.ContainsKey(link.Key))
                    {
                        regionClearanceHeight[link.Key] = new Dictionary<string, double>();
                    }
                    regionClearanceHeight[link.Key][regionId] = clear;
                    double expected = config.m_expectedHeight;
                    container.getExpectedHeight(link.Key, regionId, ref expected);
                    addTo(updatedRegionEles, link.Key + "|" + regionId, lows.Where(l => l.Value - bottom < expected).OrderBy(l => l.Value).Select(l => l.Key));
                    ProgressManager.GetInstance().ProgressIncrementStable();
                }
            }
            if (bshowMessage && regionClearanceHeight.Count == 0)
            {
                TaskDialog.Show("BelviLix", "There are no regions to analyse.");
            }
        }

        /// <summary>
        /// The level above the height, else the height plus the setting's expected height.
        /// </summary>
        private double regionTop(Document doc, double bottom)
        {
            Level above = RevitCommon.GetLevelListSortedByHeight(doc, m_clearanceSettingData).FirstOrDefault(l => l.ProjectElevation > bottom + 1e-6);
            return above?.ProjectElevation ?? bottom + m_clearanceSettingData.GetConfigureData(doc.GetHashCode()).m_expectedHeight;
        }

        private static void addTo(Dictionary<string, List<string>> map, string key, IEnumerable<string> ids)
        {
            if (map == null)
            {
                return;
            }
            if (!map.TryGetValue(key, out List<string> list))
            {
                map[key] = list = new List<string>();
            }
            list.AddRange(ids);
        }

        /// <summary>
        /// A sloped duct, pipe, cable tray or conduit counts by its solids, cell by cell; a level one
        /// is left to its box (false).
        /// </summary>
        private bool DealWithSlopeSegmentsInGridClearance(Element ele, Transform linkTrans, double ignoreTop, List<GridClearHeightAnalysisContainer> containers)
        {
            return (ele.Location as LocationCurve)?.Curve is Line line && isSloped(line) && dealBySolids(ele, linkTrans, ignoreTop, containers);
        }

        /// <summary>
        /// A sloped beam counts by its solids, cell by cell; a level one is left to its box (false).
        /// </summary>
        private bool DealWithSlopeBeamsInGridClearance(FamilyInstance beam, Transform linkTrans, double ignoreTop, List<GridClearHeightAnalysisContainer> containers)
        {
            return (beam.Location as LocationCurve)?.Curve is Line line && isSloped(line) && dealBySolids(beam, linkTrans, ignoreTop, containers);
        }

        /// <summary>
        /// A sloped floor, roof or ceiling counts by its solids, cell by cell; a flat one is left to
        /// its box (false).
        /// </summary>
        private bool DealWithSlopeRoofsOrFloorsInGridClearance(Element ele, Transform linkTrans, double bottom, double ignoreTop, List<GridClearHeightAnalysisContainer> containers)
        {
            Parameter slope = ele.LookupParameter("Slope");
            return slope != null && Math.Abs(slope.AsDouble()) > 1e-9 && dealBySolids(ele, linkTrans, ignoreTop, containers);
        }

        private static bool isSloped(Line line)
        {
            XYZ d = line.Direction;
            return Math.Abs(d.Z) > 1e-6 && Math.Abs(d.Z) < 1 - 1e-6;
        }

        private static bool dealBySolids(Element ele, Transform linkTrans, double ignoreTop, List<GridClearHeightAnalysisContainer> containers)
        {
            List<Solid> solids = hostSolids(ele, linkTrans);
            foreach (GridClearHeightAnalysisContainer container in containers)
            {
                container.UpdateGridClearHeightBySolids(solids, ignoreTop);
            }
            return solids.Count > 0;
        }
    }
}
