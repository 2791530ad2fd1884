/*
 * Keeps one shared manager that holds per-document clash and clearance state: clash databases,
 * setting objects, category filters, cached views, link transforms and a per-view DirectContext3D
 * server map, all keyed by the document's hash code. GridClearanceHeightAnalysis is the main path.
 * It collects the active plan's Z band, gathers filtered elements and walls from the host and
 * loaded links, turns them into bounding boxes and feeds them to grid containers, then draws the
 * coloured solids through the view's DirectContext3D server and adds a legend.
 * CalculateRegionGroups_ClearanceHeight pairs clearance regions with the rise/fall floors found
 * under them. Both read level and floor data that InitialDocumentPublicData_Clearance must build
 * first. The private filter and tolerance helpers read m_curDoc, so a public entry point has to
 * set it before they run.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Welvidor.RevitAPI.Element;

namespace RalreRen
{
    /// <summary>
    /// This class is used to manage all the clash data
    /// </summary>
    public partial class RevitClashManager : IDisposable
    {
        private static int ParallelLevelNum = 100;

        private static object m_lockObjParallel = new object();

        /// <summary>
        /// Parameter holding the id of the element this element is a sub part of
        /// </summary>
        private const BuiltInParameter ParentElementIdParameter = (BuiltInParameter)(-1012101);

        /// <summary>
        /// Insulation thickness parameter of pipes and ducts
        /// </summary>
        private const BuiltInParameter InsulationThicknessParameter = (BuiltInParameter)(-1150431);

        /// <summary>
        /// Thickness parameter of floors
        /// </summary>
        private const BuiltInParameter FloorThicknessParameter = (BuiltInParameter)(-1012805);

        /// <summary>
        /// This is used to record the only instance for this class
        /// </summary>
        private static RevitClashManager m_clashManager;

        /// <summary>
        /// This is used to record all the settings for the clash utility
        /// </summary>
        private ClashSettingData m_clashSettingData;
        

        /// <summary>
        /// Clearance-analysis settings, kept apart from the clash settings.
        /// GridClearanceHeightAnalysis reads the tree filter, selected projects, target categories
        /// and ClearanceConfigureData from it by document hash code.
        /// </summary>
        private ClearanceSettingData m_clearanceSettingData;

        /// <summary>
        /// This is used to record the DirectContext3D server for each view
        /// </summary>
        Dictionary<ElementId, Guid> m_viewIdAndD3DServerIdMap;


        /// <summary>
        /// global variable in the loop
        /// </summary>
        private List<BoundingBoxXYZ> m_gridRangeBoundingBoxList;
        /// <summary>
        /// Levels of the analysed document ordered by height. InitialDocumentPublicData_Clearance
        /// rebuilds this list, and GridClearanceHeightAnalysis uses it to find the view's bottom
        /// and top offsets.
        /// </summary>
        private List<Level> m_allLevelsSortedbyHeight;
        /// <summary>
        /// Bounding boxes of every roof and every non-sloped floor from the host and the selected
        /// links. The list is created anew on each InitialDocumentPublicData_Clearance call.
        /// </summary>
        private List<BoundingBoxXYZ> m_roofAndFloorBoundingBoxList;
        /// <summary>
        /// Rise/fall floor index, nested as level ProjectElevation, then project id
        /// (CurrentProjectId for the host or the link instance UniqueId), then floor UniqueId, then
        /// bounding box. One floor can be listed under several levels when it qualifies against
        /// each of them.
        /// </summary>
        private Dictionary<double, Dictionary<string, Dictionary<string, BoundingBoxXYZ>>> m_allrisefallFloors;
            

        /// <summary> 
        /// This is used to record the clash database for each document
        /// </summary>
        private Dictionary<int, ClashDatabase> m_docToClashDB;

        /// <summary> 
        /// This is used to record all the category element filter for the document
        /// </summary>
        private Dictionary<int, ElementFilter> m_allCategoryFilterList;
        /// <summary>
        /// Category filters for the clearance analysis, built once in the constructor and keyed by
        /// integer category id. GridClearanceHeightAnalysis uses every value here when the tree
        /// filter yields no usable category.
        /// </summary>
        private Dictionary<int, ElementFilter> m_allCategoryFilterList_Clearance;
        /// <summary>
        /// This is used to record all the available views we can get from external events
        /// </summary>
        private Dictionary<int, Dictionary<long, View>> m_docToAvailableViews;

        /// <summary> 
        /// to make the filtering more efficient...
        /// </summary>
        private List<ElementFilter> m_curCategoryFilterList;
        /// <summary>
        /// Last seen transform of each link, nested as document hash, then link id, then transform.
        /// It is written by UpdateLinkTransformBak and pruned by DeleteLinkTransformBak.
        /// </summary>
        private Dictionary<int, Dictionary<string, Transform>> m_docToLinkTransList;

        // cached information about the current parallel search
        private unsafe NativeLayouts.dq* m_nativeLinkIDParallel;
        private string m_linkIDParallel;
        /// <summary>
        /// Document that the private helpers use for settings lookups: the clearance tree filter,
        /// soft/hard tolerances and size thresholds. GridClearanceHeightAnalysis and
        /// RemoveEleIdToUnqueIdCache assign it, so the helpers assume one of those assignments has
        /// already run.
        /// </summary>
        private Document m_curDoc;
        private Transform m_linkTransParallel;
        
        ClashDatabase m_currentDBParallel;
        
        /// <summary>
        /// Second set of clash databases, kept per document hash, for builders-work openings.
        /// RemoveDatabase disposes and removes these together with the main databases.
        /// </summary>
        private Dictionary<int,ClashDatabase> m_docToClashDBForBuildersworkOpenings;
        ClashDatabase m_currentDBParallelForBuildersworkOpenings;

        public static string m_familyNameForDirectShape = "Other";
        /// <summary>
        /// Snapshot of category id to family names for each document hash. It stays null until
        /// UpdateCategoryAndFamilyInDoc first runs, and until then UpdateClashSettingForNewAddType
        /// returns false.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<string>>> m_docToCategoryFamily;

        private static double ProgressRatioForSearching = 0.2;
        private static double ProgressRatioForDetectingWithDrawing = 0.3;
        private static double ProgressRatioForDetectingWithoutDrawing = 0.7;
        private static double ProgressRatioForImages = 0.1;
        private static double ProgressRatioForDrawing = 0.4;




        /// <summary>
        /// Constructor
        /// </summary>
        public RevitClashManager()
        {
            m_docToCategoryFamily = null;
            m_curDoc = null;
           
            // Every per-document map starts empty, so IsInitialized and GetClashDatabase report
            // false or null until a database is registered.
            m_docToClashDB = new Dictionary<int, ClashDatabase>();
            m_docToAvailableViews = new Dictionary<int, Dictionary<long, View>>();
            m_docToLinkTransList = new Dictionary<int, Dictionary<string, Transform>>();
            m_allCategoryFilterList = new Dictionary<int, ElementFilter>();
            // One ElementCategoryFilter is built per available category and keyed by the
            // category's integer value, so tree-filter category ids can be mapped straight to
            // ready-made filters. Dictionary.Add throws if the category list repeats a value.
            foreach (BuiltInCategory bic in CategoryManager.GetAllAvailableCategorys())
            {
                m_allCategoryFilterList.Add((int)bic, new ElementCategoryFilter(bic));
            }

            // Same construction for the clearance category set, which is kept separate so clash
            // and clearance analyses can cover different categories.
            m_allCategoryFilterList_Clearance = new Dictionary<int, ElementFilter>();
            foreach (BuiltInCategory bic in CategoryManager_Clearance.GetAllAvailableCategorys())
            {
                m_allCategoryFilterList_Clearance.Add((int)bic, new ElementCategoryFilter(bic));
            }

            m_currentDBParallel = null;
            m_docToClashDBForBuildersworkOpenings = new Dictionary<int, ClashDatabase>();
            m_currentDBParallelForBuildersworkOpenings = null;

            m_clashSettingData = new ClashSettingData();

            m_clearanceSettingData = new ClearanceSettingData();

            m_viewIdAndD3DServerIdMap = new Dictionary<ElementId, Guid>();
            
            // The grid range list starts empty, so GridClearanceHeightAnalysis with
            // UseLastSelection returns early until a rectangle run or an All run has stored a box.
            m_gridRangeBoundingBoxList = new List<BoundingBoxXYZ>();
        }

        /// <summary>
        /// This function is used to get the only clash manger instance
        /// </summary>
        /// <returns>the clash manager instance </returns>
        public static RevitClashManager GetClashManager()
        {
            // The instance is created on the first call and the same object is returned on every
            // later call.
            if (m_clashManager == null)
            {
                m_clashManager = new RevitClashManager();
            }
            
            return m_clashManager;

        }


        /// <summary>
        /// This function is used to check if the database for this document is initialized
        /// </summary>
        /// <param name="document">the current document</param>
        /// <returns>True if the database has been initialized, false otherwise</returns>
        public bool IsInitialized(Document document)
        {
            // Only the presence of the hash-code key is checked, so a key stored with a null
            // database still counts as initialized.
            bool flag = m_docToClashDB.ContainsKey(document.GetHashCode());



            return flag;
        }

        /// <summary>
        /// This function is used to get the database for a specified document
        /// </summary>
        /// <param name="document">the document</param>
        /// <returns>the database for the document</returns>
        public ClashDatabase GetClashDatabase(Document document)
        {
            int docHashCode = document.GetHashCode();
            // Returns null when the document has no registered database, and callers must check
            // for that.
            if (m_docToClashDB.ContainsKey(docHashCode))
            {
                
                ClashDatabase db = m_docToClashDB[docHashCode];



                return db;
            }
            return null;
        }


        /// <summary>
        /// This function is used to remove a clash database for a specified document
        /// </summary>
        /// <param name="document">the document</param>
        public void RemoveDatabase(Document document)
        {
            int docHashCode = document.GetHashCode();
            // Both the main and the builders-work databases are disposed before their entries are
            // removed. A null entry is removed without being disposed.
            if (m_docToClashDB.ContainsKey(docHashCode))
            {
                ClashDatabase db = m_docToClashDB[docHashCode];
                if (db != null)
                {
                    db.Dispose();
                }

                m_docToClashDB.Remove(docHashCode);
            }
            if( m_docToClashDBForBuildersworkOpenings.ContainsKey( docHashCode ) )
            {
                ClashDatabase db = m_docToClashDBForBuildersworkOpenings[ docHashCode ];
                if ( db != null )
                {
                    db.Dispose();
                }

                m_docToClashDBForBuildersworkOpenings.Remove( docHashCode );
            }
        }



        /// <summary>
        /// This function is used to update a clash database for a specified document
        /// Note that this method is used to update all the clash setting automatically, e.g. when a new element is added
        /// However all the setted optionValue will remain unchanged while before updateDatabase() will empty all the setted options
        /// This method is used in detection, so the progrees bar has started when this method is invoked
        /// </summary>
        /// <param name="document">the document</param>
        /// <param name="bshowMessage">Whether to show the error message or not</param>
        public void UpdateDatabaseWithoutSetting(Document document, bool bshowMessage)
        {
            // The tree filter is cleared before UpdateDatabase and restored afterwards, together
            // with the real-time flag. The update therefore runs with no filter while the user's
            // stored filter and flag come back unchanged. The restore must follow the update, or
            // the stored settings would be lost.
            if (document != null)
            {
                bool bRealTime;
                TreeFilterCollector tempTreeFilterCollector = m_clashSettingData.GetTreeFilterCollector(document.GetHashCode());
                bRealTime = m_clashSettingData.GetRealTimeON(document.GetHashCode());
                
                m_clashSettingData.SetTreeFilterCollector(null, document.GetHashCode());
                // Passes a null second argument and fixed flags, with bshowMessage forwarded as
                // the only caller-supplied choice.
                UpdateDatabase(document, null, true, bshowMessage, false, false);
                
                m_clashSettingData.SetTreeFilterCollector(tempTreeFilterCollector, document.GetHashCode());
                m_clashSettingData.SetRealTimeON(document.GetHashCode(), bRealTime);
                
            }
        }


        /// <summary>
        /// Clearance counterpart of UpdateDatabaseWithoutSetting. It saves the clash setting's tree
        /// filter and real-time flag, clears the filter and calls UpdateDatabase_ClearanceHeight.
        /// The added, deleted and updated dictionaries are passed as null, and the resulting
        /// regionClearanceHeight is discarded. The saved filter and flag are then restored.
        /// </summary>
        public void UpdateDatabaseWithoutSetting_Clearance(UIDocument uiDoc, bool bshowMessage)
        {
            if (uiDoc != null)
            {
                {
                    TreeFilterCollector tempTreeFilterCollector;
                    bool bRealTime;
                    Autodesk.Revit.DB.Document _doc = uiDoc.Document;
                    tempTreeFilterCollector = m_clashSettingData.GetTreeFilterCollector(_doc.GetHashCode());
                    bRealTime = m_clashSettingData.GetRealTimeON(_doc.GetHashCode());

                    m_clashSettingData.SetTreeFilterCollector(null, _doc.GetHashCode());

                    Dictionary<string, List<string>> AddedObjIdDictionary = null;
                    Dictionary<string, List<string>> DeletedObjIdDictionary = null;
                    Dictionary<string, List<string>> updatedRegionEles = null;

                    Dictionary<string, Dictionary<string, double>> regionClearanceHeight = null;

                    // regionClearanceHeight is passed by ref but its value is not used after this
                    // call.
                    UpdateDatabase_ClearanceHeight(uiDoc, null, false, AddedObjIdDictionary, DeletedObjIdDictionary, updatedRegionEles, ref regionClearanceHeight, null);

                    m_clashSettingData.SetTreeFilterCollector(tempTreeFilterCollector, _doc.GetHashCode());
                    m_clashSettingData.SetRealTimeON(_doc.GetHashCode(),bRealTime);
                }
            }
        }




        /// <summary>
        /// Builds a coloured grid of clear heights for the active plan view. It fixes the Z band
        /// from the view's offsets, resolves the XY range from gridRangeOption, and collects
        /// element boxes from the host and selected loaded links. Each box is pushed into the grid
        /// containers, either through a slope handler or as an AABB. The resulting solids are drawn
        /// through the view's DirectContext3D server, then a legend is added and the active view
        /// zooms to fit.
        /// </summary>
        public void GridClearanceHeightAnalysis(UIDocument _uidoc, GridRangeOption gridRangeOption, double gridSize, BoundingBoxXYZ rangeBoundingBox, bool bshowMessage)
        {

            Document _doc = _uidoc.Document;

            // Assigned first because GetBoundingBoxForElementInGridClearanceAnalysis reads the
            // clearance tree filter through m_curDoc.
            m_curDoc = _doc;

            View _view = _doc.ActiveView;
            ViewPlan _viewPlan = _view as ViewPlan;
            // Only plan views are analysed. Any other active view ends the method silently.
            if (_viewPlan == null) return;


            List<BoundingBoxXYZ> roofBoundingBoxList = new List<BoundingBoxXYZ>(); //for calculate grid bounding box
            List<BoundingBoxXYZ> floorBoundingBoxList = new List<BoundingBoxXYZ>();//for calculate grid bounding box
            // Must run before the offset lookup below, because that lookup reads
            // m_allLevelsSortedbyHeight, which this call rebuilds along with the roof, floor and
            // rise/fall floor data.
            InitialDocumentPublicData_Clearance(_doc, roofBoundingBoxList, floorBoundingBoxList);

            double viewBottomOfsetFromLevel = 0;
            double viewTopOfsetFromLevel = 0;
            // The bottom and top offsets define the Z band for the view. Elements lying wholly
            // above the top or below the bottom are discarded later. If no offsets can be derived,
            // nothing is drawn.
            if (!RevitCommon.GetBottomAndTopOffsetForViewFromLevelList(_view, m_allLevelsSortedbyHeight,
                ref viewBottomOfsetFromLevel, ref viewTopOfsetFromLevel))
            {
                return;
            }


            // SelectByRectangle replaces the stored range with the given box. UseLastSelection
            // reuses the stored box and stops if there is none. All computes the range later from
            // the collected element and wall extents.
            if (gridRangeOption == GridRangeOption.SelectByRectangle)
            {
                // update the rangeBoundingBox with this input
                m_gridRangeBoundingBoxList.Clear();
                m_gridRangeBoundingBoxList.Add(rangeBoundingBox);
            }
            else if (gridRangeOption == GridRangeOption.UseLastSelection
                && m_gridRangeBoundingBoxList.Count == 0)
            {
                return;
            }

            // Opens a two-step progress range worth 5 percent, which the two
            // ProgressIncrementStable calls after the filter setup and after the collection loop
            // consume.
            ProgressManager.GetInstance().ProgressAddNewRange(2, 0.05);


            int hashcodeOfDocument1 = _doc.GetHashCode();
            TreeFilterCollector treeFilterCollector = m_clearanceSettingData.GetTreeFilterCollector(_doc.GetHashCode());
            List<string> projectsToUseInAnalysis = m_clearanceSettingData.GetProjectsByTreeFilter(treeFilterCollector);
            // The host project must be among the projects chosen in the clearance tree filter,
            // otherwise no grid is produced even if links are selected.
            if (projectsToUseInAnalysis.Contains(RevitCommon.CurrentProjectId) == false)
            {
                // the current project is not used in this clearance analysis
                return;
            }




            List<int> targetCategoryIdList = m_clearanceSettingData.GetTargetCategoriesByTreeFilter(treeFilterCollector);
            List<ElementFilter> categoryFilterList = GetCategoryFilterByTreeFilter_Clearance(targetCategoryIdList);
            
            // A null or empty filter list falls back to every clearance category, so a tree filter
            // that names no known category still analyses all of them.
            if (categoryFilterList == null || categoryFilterList.Count == 0)
            {
                categoryFilterList = new List<ElementFilter>();
                categoryFilterList.AddRange(m_allCategoryFilterList_Clearance.Values);
            }

            ProgressManager.GetInstance().ProgressIncrementStable();


            // GET ALL THE OBJECTS, INCLUDING LINK OBJECTS
            ElementClassFilter selectLinkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
            // Collects every link instance, then appends null as the marker for the host document,
            // so one loop handles host and links alike.
            IList<Element> allElements = (new FilteredElementCollector(_doc).WherePasses(selectLinkFilter).ToElements());
            // null stands for the current document
            allElements.Add(null);
            
            
            int totalCount = 0;
            List<Document> tempDocArray = new List<Document>();
            List<Transform> tempTransformArray = new List<Transform>();
            List<FilteredElementCollector> eachElementsCollectors = new List<FilteredElementCollector>();
            List<FilteredElementCollector> eachwallsCollectors = new List<FilteredElementCollector>();
            //filter all the elements out
            foreach (Element ele in allElements)
            {
                // Defaults describe the host: the current project id, the host document and the
                // identity transform. A link instance overrides all three.
                string pId = RevitCommon.CurrentProjectId;
                Document _rvtDoc = _doc;
                Transform tempLinkTrans = Transform.Identity;

                if (ele != null)
                {
                    RevitLinkInstance _ins = ele as RevitLinkInstance;
                    pId = _ins.UniqueId;
                    tempLinkTrans = _ins.GetTotalTransform();
                    _rvtDoc = _ins.GetLinkDocument();
                }
                // A link whose document is not loaded yields a null document and is skipped.
                if(_rvtDoc == null)
                {
                    continue;
                }
                    
                if (projectsToUseInAnalysis != null)
                {
                    if (!projectsToUseInAnalysis.Contains(pId))
                        continue;
                }

                // Four parallel lists are filled in step, one entry per usable document: the
                // document, its total transform, its category-filtered collector and its wall
                // collector. Index t in the next loop reads matching entries.
                FilteredElementCollector fec = new FilteredElementCollector(_rvtDoc).WhereElementIsNotElementType();
                LogicalOrFilter logicalOrFilter = new LogicalOrFilter(categoryFilterList);
                FilteredElementCollector filteredElements = fec.WherePasses(logicalOrFilter);

                tempDocArray.Add(_rvtDoc);
                tempTransformArray.Add( tempLinkTrans );
                eachElementsCollectors.Add(filteredElements);
                
                FilteredElementCollector sfec = new FilteredElementCollector(_rvtDoc).OfClass(typeof(Wall));
                eachwallsCollectors.Add(sfec);

                // The total counts every category-matched element before range filtering and sizes
                // the next progress range. Only elements that reach the bounding-box step advance
                // the bar.
                totalCount += filteredElements.GetElementCount();
            }

            ProgressManager.GetInstance().ProgressIncrementStable();

            // this the number of deteced elements
            ProgressManager.GetInstance().ProgressAddNewRange(totalCount, 0.25);
            

            Dictionary<Tuple<Element, Transform>, BoundingBoxXYZ> allElementsBoundingBoxList = new Dictionary<Tuple<Element, Transform>, BoundingBoxXYZ>();
            Dictionary<Wall, BoundingBoxXYZ> allWallsWithinZRange = new Dictionary<Wall, BoundingBoxXYZ>();

            for( int t = 0; t< tempDocArray.Count; ++t)
            {
                Document currentLinkDocument = tempDocArray[t];

                Transform linkTrans = tempTransformArray[t];

                FilteredElementCollector fec2 = eachElementsCollectors[t];

                // For the host document with a restricted range, a BoundingBoxIntersectsFilter
                // with the range's XY and unbounded Z prefilters the collector. Link elements are
                // tested only by the XY check further down, after their boxes have been
                // transformed into host coordinates.
                if (currentLinkDocument.GetHashCode() == m_curDoc.GetHashCode() && gridRangeOption != GridRangeOption.All)
                {
                    BoundingBoxXYZ bb3 = m_gridRangeBoundingBoxList[0];
                    XYZ tempMin = new XYZ(bb3.Min.X, bb3.Min.Y, Double.MinValue);
                    XYZ tempMax = new XYZ(bb3.Max.X, bb3.Max.Y, Double.MaxValue);
                    Outline tempOutline = new Outline(tempMin, tempMax);
                    BoundingBoxIntersectsFilter tempFilter = new BoundingBoxIntersectsFilter(tempOutline);
                    fec2 = fec2.WherePasses(tempFilter);
                }

                foreach (Element ele in fec2.ToElements())
                {
                    // An element whose parent-element parameter holds a positive id is a sub part
                    // of another element and is skipped.
                    Parameter thingy = ele.get_Parameter(ParentElementIdParameter);
                    if (thingy != null)
                    {
                        if(ElemId.GetValue(thingy.AsElementId()) > 0)
                        {
                            continue; // part of a bigger element
                        }
                    }
                    if (!RevitCommon.IsMcObjcetUseIn(m_curDoc, ele, true))
                    {
                        continue;
                    }

                   
                    BoundingBoxXYZ bb = GetBoundingBoxForElementInGridClearanceAnalysis(ele, linkTrans);
                    ProgressManager.GetInstance().ProgressIncrementStable();

                    if (bb == null)
                    {
                        continue;
                    }

                    // Elements wholly above the band top or wholly below its bottom are dropped,
                    // but roofs and Floor instances are kept anyway. For example, with a band from
                    // 0 to 10 a duct with bottom Z of 12 is dropped, while a roof at 12 stays.
                    if (((bb.Min.Z >= viewTopOfsetFromLevel) || (bb.Max.Z <= viewBottomOfsetFromLevel))
                        && ((BuiltInCategory)ElemId.GetCategoryValue(ele.Category.Id) != BuiltInCategory.OST_Roofs) && ele.GetType() != typeof(Floor))
                    {
                        continue;
                    }

                    // XY overlap test against the stored range. Because the comparisons are
                    // strict, boxes that only touch the range edge still count as overlapping.
                    if (gridRangeOption != GridRangeOption.All)
                    {
                        BoundingBoxXYZ bb2 = m_gridRangeBoundingBoxList[0];

                        if (bb.Max.X < bb2.Min.X || bb.Min.X > bb2.Max.X || bb.Max.Y < bb2.Min.Y || bb.Min.Y > bb2.Max.Y)
                        {
                            continue;
                        }
                    }

                    allElementsBoundingBoxList.Add( new Tuple<Element, Transform>(ele,linkTrans), bb);
                }
                // Walls are collected without the category filter. They only contribute to the
                // overall extent and to the exterior wall curves, not to the height updates.
                FilteredElementCollector fec3 = eachwallsCollectors[t];
                bool isIdentity = linkTrans.IsIdentity;

                
                foreach (Wall ele in fec3)
                {
                    //ignore things with invalid BBoxs
                    BoundingBoxXYZ bb = ele.get_BoundingBox(null);

                    if (bb == null)
                    {
                        continue;
                    }

                    // A non-identity link transform is applied to the wall's box so that it is
                    // compared in host coordinates.
                    if (!isIdentity)
                    {
                        //If the project is linked with rotation,do the offset according to "FromRoomBoundingBox" method.
                        XYZ tempMin = bb.Min;
                        XYZ tempMax = bb.Max;

                        RevitCommon.GetBoundingBoxCoor(bb, linkTrans, ref tempMin, ref tempMax);

                        bb.Min = tempMin;
                        bb.Max = tempMax;
                    }
                    // Same band test as for elements, but with no roof or floor exception.
                    if (!((bb.Min.Z >= viewTopOfsetFromLevel) || (bb.Max.Z <= viewBottomOfsetFromLevel)))
                    {
                        allWallsWithinZRange.Add(ele, bb);
                    }
                }
            }

            ProgressManager.GetInstance().ProgressAddNewRange(1,0.05);


            // Combined extent of all walls kept in the band. It is merged into the grid extent and
            // passed to the exterior wall curve search.
            BoundingBoxXYZ tempTotalBoundingBox = RevitCommon.CalculateTotalBoundingBox( new List<BoundingBoxXYZ>(allWallsWithinZRange.Values) );
            BoundingBoxXYZ tempTotalBoundingBox2 = null;
            // For All, the grid range becomes the union of all element boxes merged with the wall
            // extent, and it is stored so that a later UseLastSelection run reuses it. With no
            // element boxes the method stops. Otherwise the stored range stays as the grid, and
            // the merged box is used only for the wall search.
            if ( gridRangeOption == GridRangeOption.All )
            {
                tempTotalBoundingBox2 = RevitCommon.CalculateTotalBoundingBox( new List<BoundingBoxXYZ>(allElementsBoundingBoxList.Values) );
                if(tempTotalBoundingBox2 == null)
                {
                    return;
                }
                tempTotalBoundingBox2 = RevitCommon.MergeBoundingBox(tempTotalBoundingBox2, tempTotalBoundingBox);
                m_gridRangeBoundingBoxList.Clear();
                m_gridRangeBoundingBoxList.Add(tempTotalBoundingBox2);
            }
            else
            {
                var tempTotalBoundingBox3 = m_gridRangeBoundingBoxList[0];
                tempTotalBoundingBox2 = RevitCommon.MergeBoundingBox(tempTotalBoundingBox3, tempTotalBoundingBox);
            }

            // bigZ and smallZ start at the view band and are widened by each container's roof- and
            // floor-adjusted offsets. For example, a band of 0 to 10 with a container reporting 0
            // to 12 gives a bigZ of 12 and a smallZ of 0.
            double bigZ = viewTopOfsetFromLevel;
            double smallZ = viewBottomOfsetFromLevel;
            List<GridClearHeightAnalysisContainer> gridClearHeightAnalysisConatainer = new List<GridClearHeightAnalysisContainer>();
            foreach(var box in m_gridRangeBoundingBoxList)
            {
                // One container is built per stored range box. Each receives the grid size, the
                // box's XY extent and the view band.
                GridClearHeightAnalysisContainer container = new GridClearHeightAnalysisContainer(_doc, gridSize,
                box.Min.X, box.Min.Y, box.Max.X, box.Max.Y,
                viewBottomOfsetFromLevel, viewTopOfsetFromLevel);
                double tempBig = viewTopOfsetFromLevel;
                double tempSmall = viewBottomOfsetFromLevel;
                if (container.UpdateBottomAndTopOffsetForGridByRoofAndFloor(roofBoundingBoxList, floorBoundingBoxList,m_allrisefallFloors, ref tempSmall, ref tempBig ))
                {
                    if (tempBig > bigZ)
                    {
                        bigZ = tempBig;
                    }
                    if (tempSmall < smallZ)
                    {
                        smallZ = tempSmall;
                    }
                }
                gridClearHeightAnalysisConatainer.Add(container);
            }


            ProgressManager.GetInstance().ProgressIncrementStable();


            // Exterior wall curves are found from the wall extent and the grid extent. The
            // container list is passed by ref, so this call can alter it.
            List<Curve> exteriorWallCurves = RevitCommon.GetExteriorWallCurves(_doc, projectsToUseInAnalysis, _view, tempTotalBoundingBox, tempTotalBoundingBox2, ref gridClearHeightAnalysisConatainer);

            //set intialData...
            ClearanceConfigureData configureData = m_clearanceSettingData.GetConfigureData(hashcodeOfDocument1);
            // Height value from the configuration that is handed to every height update below.
            double ignoreTop = configureData.m_ignoreHeightForClearance;



            foreach (var item in allElementsBoundingBoxList)
            {

                Tuple<Element, Transform> tuple = item.Key;
                Element ele = tuple.Item1;
                Transform linkTrans = tuple.Item2;

                double bt = item.Value.Min.Z;
                Category objectCategory = ele.Category;

                // When rise/fall floors are enabled, a non-sloped floor is skipped if
                // RevitCommon.IsRiseOrFallFloor accepts it for the view bottom, the floor's top Z
                // and the configured highest rise and lowest fall. Such a floor then caps no grid
                // cell.
                if (ele.GetType() == typeof(Floor))
                {
                    Floor floor = (Floor)ele;
                   
                    if (configureData.m_bIsEnableRiseFallFloor && RevitCommon.IsRiseOrFallFloor(viewBottomOfsetFromLevel, item.Value.Max.Z, configureData.m_highestRiseFloor, configureData.m_lowestFallFloor) && (!RevitCommon.IsSlopeFloor(floor, linkTrans)))
                    {
                        continue;
                    }

                }



                // Second band test using the widened limits, so roofs and floors kept by the first
                // test are discarded here when they lie outside every container's adjusted range.
                if (item.Value.Min.Z >= bigZ || item.Value.Max.Z <= smallZ)
                {
                    continue;
                }


                
                ElementId categoryId = objectCategory.Id;
                BuiltInCategory realTimeCategoryIdValue = (BuiltInCategory)ElemId.GetCategoryValue(categoryId);
                bool bHandled = false;
                // MEP segments, structural framing, and floors, roofs and ceilings go to dedicated
                // slope handlers. An element that a handler does not report as handled, or that
                // belongs to any other category, falls through to the AABB update on every
                // container.
                switch (realTimeCategoryIdValue)
                {
                    case BuiltInCategory.OST_PipeCurves:
                    case BuiltInCategory.OST_DuctCurves:
                    case BuiltInCategory.OST_CableTray:
                    case BuiltInCategory.OST_Conduit:
                        bHandled = DealWithSlopeSegmentsInGridClearance(ele, linkTrans, ignoreTop, gridClearHeightAnalysisConatainer);
                        break;
                    case BuiltInCategory.OST_StructuralFraming:
                        // structural things can be angled
                        {
                            // Only framing elements that are FamilyInstance objects can reach the
                            // beam handler. Others fall back to the AABB update.
                            FamilyInstance steelInstance = ele as FamilyInstance;
                            if (steelInstance != null)
                            {
                                bHandled = DealWithSlopeBeamsInGridClearance(steelInstance, linkTrans, ignoreTop, gridClearHeightAnalysisConatainer);
                            }

                            break;
                        }
                    case BuiltInCategory.OST_Floors:
                    case BuiltInCategory.OST_Roofs:
                    case BuiltInCategory.OST_Ceilings:
                        {
                            bHandled = DealWithSlopeRoofsOrFloorsInGridClearance(ele, linkTrans, bt, ignoreTop, gridClearHeightAnalysisConatainer);
                            break;
                        }
                }

                if (bHandled)
                {
                    continue;
                }

                // Axis-aligned fallback: the element's box is offered to every container, together
                // with its category and the ignore height.
                foreach (var tempContainer in gridClearHeightAnalysisConatainer)
                {
                    tempContainer.UpdateGridClearHeightByAABB(objectCategory, item.Value, ignoreTop);
                }
            }


            // we are done getting our bounding boxes...
            double clippedUpperHeight1 = 0;
            double clippedLowerHeight1 = 0;
            // The plan's view range supplies the clipped lower height, which sets where the grid
            // solids are created.
            RevitCommon.GetViewPlanRange(_doc, _viewPlan, ref clippedUpperHeight1, ref clippedLowerHeight1);

            // get the color regions 
            List<ColorRegionData> regionValues = configureData.m_colorRegionValues;

            // The comparer groups solids by equal colour and transparency values, so cells with
            // the same colour from different containers end up in one list and are drawn together.
            Dictionary<ColorWithTransparency, List<Solid>> colorToSolidsMap = new Dictionary<ColorWithTransparency, List<Solid>>(new ColorWithTransparencyComparer());

            foreach (var tempContainer in gridClearHeightAnalysisConatainer)
            {
                // Each container adds its cell solids to the shared colour map, using the exterior
                // wall curves and the configured colour regions.
                tempContainer.CreateGridSolids(exteriorWallCurves, regionValues, clippedLowerHeight1, ref colorToSolidsMap);
            }
            
            



            ProgressManager.GetInstance().ProgressAddNewRange(1, 0.07);


            // if we don't have a d3d for this ID, we create one
            RevitDirectContext3DRenderingServer clash3DServer;
            ElementId viewID = _viewPlan.Id;
            // One DirectContext3D server is kept per plan view id. A stored server id that no
            // longer resolves is replaced by a new server, and the map is updated to the new id.
            if (m_viewIdAndD3DServerIdMap.ContainsKey(viewID))
            {
                Guid serverID = m_viewIdAndD3DServerIdMap[viewID];
                clash3DServer = DirectContext3DServerUtils.GetDirectContext3DServer(serverID);
                if (clash3DServer == null)
                {
                    clash3DServer = DirectContext3DServerUtils.AddDirectContext3DServer(_uidoc, _view);
                    Guid newServerId = clash3DServer.GetServerId();
                    m_viewIdAndD3DServerIdMap[viewID] = newServerId;
                }
            }
            else
            {
                clash3DServer = DirectContext3DServerUtils.AddDirectContext3DServer(_uidoc, _view);
                Guid serverID = clash3DServer.GetServerId();
                m_viewIdAndD3DServerIdMap.Add(viewID, serverID);
            }

            // Draws all collected solids in the view through the server.
            clash3DServer.DrawSolids(colorToSolidsMap);

            ProgressManager.GetInstance().ProgressIncrementStable();

            XYZ origin = null;
            
            // Passes a null origin together with the colour regions and the header text settings
            // from the configuration.
            BelviLixClashDetection.ClearanceDrawInterface.CreateClearanceLegend(_doc, _viewPlan, origin, regionValues,
                configureData.m_headerTextHeight, configureData.m_headerTextColor, true);



            // Get all the UIViews
            IList<UIView> uiViews = _uidoc.GetOpenUIViews();
            // Find the correct view
            if (uiViews != null)
            {
                // Finds the open UI view that matches the active view and zooms it to fit, so the
                // freshly drawn grid is on screen.
                foreach (UIView v in uiViews)
                {
                    // if this is ACTIVE view move there...;
                    if (v.ViewId == _uidoc.Document.ActiveView.Id)
                    {
                        // Zoom to Fit ensures the elements are in our view after switching
                        v.ZoomToFit();
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// real time view maintenance
        /// </summary>
        /// <param name="uiDoc"></param>
        public void SetRealTimeViews(UIDocument uiDoc)
        {
            //update avaiable elements if they exist
            View tempView = null;
            
            // Registers every open UI view of a supported type (floor plan, ceiling plan, section
            // or 3D) in the per-document view cache. Entries are only ever added here, and
            // GetRealTimeViews later drops those that are no longer valid.
            Document doc = uiDoc.Document;
            int docCode = doc.GetHashCode();
            
            if(!m_docToAvailableViews.ContainsKey(docCode))
            {
                m_docToAvailableViews.Add( docCode, new Dictionary<long, View>());
            }
            Dictionary<long, View> availableViews = m_docToAvailableViews[docCode];
            foreach (UIView _view in uiDoc.GetOpenUIViews())
            {
                // although "Rendered" view cannot be chosen in UI view, it can be got here
                tempView = doc.GetElement(_view.ViewId) as View;
                if (tempView == null)
                {
                    continue;
                }

                if (tempView.ViewType != ViewType.FloorPlan
                    && tempView.ViewType != ViewType.CeilingPlan
                    && tempView.ViewType != ViewType.Section
                    && tempView.ViewType != ViewType.ThreeD)
                {
                    continue;
                }

                // GetReferencedView returns the view itself while it is valid and null otherwise.
                // On null, the view read from the document is used as it is.
                View realTimeDrawingView = GetReferencedView(doc, tempView);
                if (realTimeDrawingView != null)
                {
                    tempView = realTimeDrawingView;
                }

                // Views are keyed by their id value, so reopening a view does not add a second
                // entry.
                if (!availableViews.ContainsKey(ElemId.GetValue(tempView.Id)))
                {
                    availableViews.Add(ElemId.GetValue(tempView.Id), tempView);
                }
            }
        }


        /// <summary>
        /// remove clash database for buildersworkOpenings
        /// </summary>
        /// <param name="document"></param>
        public void RemoveClashDBForBuildersworkOpenings(Document document)
        {
            // Disposes and removes only the builders-work database, leaving the main clash
            // database of the document in place.
            int docHashCode = document.GetHashCode();
            if (m_docToClashDBForBuildersworkOpenings.ContainsKey(docHashCode))
            {
                ClashDatabase db = m_docToClashDBForBuildersworkOpenings[docHashCode];
                if (db != null)
                {
                    db.Dispose();
                }
                m_docToClashDBForBuildersworkOpenings.Remove(docHashCode );
            }
        }

        /// <summary>
        /// remove eleIdToUniqueId from cache
        /// </summary>
        /// <param name="document"> current document </param>
        /// <param name="deletedIdsIn"> valid ids form the document.</param>
        public unsafe void RemoveEleIdToUnqueIdCache(Document document, ICollection<ElementId> deletedIdsIn)
        {
            // Sets m_curDoc and then returns if the document has no main database, even when a
            // builders-work database exists.
            m_curDoc = document;

            int docCode = document.GetHashCode();
            if (!m_docToClashDB.ContainsKey(docCode))
                return;

            ClashDatabase curClashDB = m_docToClashDB[docCode];
            ClashDatabase curClashDBForBuildersworkOpenings = null;

            if( m_docToClashDBForBuildersworkOpenings.ContainsKey( docCode ) )
            {
                curClashDBForBuildersworkOpenings = m_docToClashDBForBuildersworkOpenings[ docCode ];
            }

            // Each deleted id is removed from the native element-id cache of the main database's
            // broadphase interface, and also from the builders-work database's when one exists.
            foreach (ElementId id in deletedIdsIn)
            {
                RVTNativeMethods.RemovEleIdToUniqueIdCacheFormMap(curClashDB.m_broadphaseInterface, ElemId.GetValue(id));
                if( curClashDBForBuildersworkOpenings != null )
                {
                    RVTNativeMethods.RemovEleIdToUniqueIdCacheFormMap( curClashDBForBuildersworkOpenings.m_broadphaseInterface, ElemId.GetValue( id ) );
                }
            }
        }


        /// <summary>
        /// determine if the element should be recalculated its opening
        /// </summary>
        /// <param name="ele">the element</param>
        /// <returns>bool</returns>
        public bool IsNeedToReculateOpening(Element ele)
        {
            // if the element is magiBuildersworkOpening, we need to re-recalculate the opening
            if (ele.GetType() == typeof(FamilyInstance) && RevitCommon.IsMagiBuildersworkOpenings(ele as FamilyInstance))
            {
                return true;
            }

            Category category = ele.Category;

            // if the element is fitting or accessories , we need to re-recalculate the opening
            if (category != null)
            {
                // Any other element needs its opening recalculated when its category is enabled
                // for builders-work openings. An element without a category returns false.
                if (RevitCommon.IsEnableBuildersworkOpenings((int)ElemId.GetValue(category.Id)))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Set the narrow progress instance
        /// </summary>
        /// <param name="progress">the progress instance</param>
        public void SetProgressOperation(IProgressOperation progress)
        {
            // Forwards the progress instance to the shared ProgressManager, which every progress
            // call in this class uses.
            ProgressManager.GetInstance().SetNarrowProgress(progress);
        }


        /// <summary>
        /// This function is used to get the clash setting data
        /// </summary>
        /// <returns>the clash setting data</returns>
        public ClashSettingData GetClashSettingData()
        {
            return m_clashSettingData;
        }

        /// <summary>
        /// This function is used to get the clearance setting data
        /// </summary>
        /// <returns>the clearance setting data</returns>
        public ClearanceSettingData GetClearanceSettingData()
        {
            return m_clearanceSettingData;
        }

        public List<BoundingBoxXYZ> GetGridRangeBoundingBoxList()
        {
            // Returns the live list itself, so any change a caller makes alters the range that the
            // next UseLastSelection analysis uses.
            return m_gridRangeBoundingBoxList;
        }


        /// <summary>
        /// Update the colorRegion, color text and height text
        /// </summary>
        /// <param name="document">the document</param>
        /// <param name="updatedRegionEles">the updated colorRegion and corresponding elements id</param>
        /// <param name="deletedRegionEles">the deleted colorRegion and corresponding elements id</param>
        /// <param name="startTransaction">if starts a transaction in this method, if we synchronize from Revit client to Navis client, we need't start a new transaction</param>
        public void UpdateColorRegionAndHeightText(Document document, Dictionary<string, List<string>> updatedRegionEles, Dictionary<string, List<string>> deletedRegionEles, Dictionary<string, Dictionary<string, double>> regionClearanceHeight, bool startTransaction)
        {
            int docCode = document.GetHashCode();
            // Does nothing for a document without a database. Otherwise the database's clearance
            // container and the configured colour regions are handed to the drawing interface.
            if (!m_docToClashDB.ContainsKey(docCode))
            {
                return;
            }

            ClashDatabase clashDB = m_docToClashDB[docCode];
            ClearanceSettingData cSettingData = m_clearanceSettingData;
            
            BelviLixClashDetection.ClearanceDrawInterface.UpdateColorRegionAndHeightText(document, updatedRegionEles, deletedRegionEles,
                regionClearanceHeight, clashDB.m_clearanceAnalysisContainer, cSettingData.GetConfigureData(docCode).m_colorRegionValues, startTransaction);
        }


        /// <summary>
        /// Update expected height
        /// </summary>
        /// <param name="document">the document</param>
        /// <param name="linkId">the linkId( a linkId or empty represent current link document</param>
        /// <param name="objectId">the current updated objectId</param>
        /// <param name="expectHeight">the expect height</param>
        public void UpdateExpectedHeight(Document document, string linkId, string objectId, double expectHeight)
        {
            int docCode = document.GetHashCode();
            // Silently ignored when the document has no database.
            if (!m_docToClashDB.ContainsKey(docCode))
            {
                return;
            }

            ClashDatabase clashDB = m_docToClashDB[docCode];
            clashDB.m_clearanceAnalysisContainer.updateExpectedHeight(linkId, objectId, expectHeight);
        }

        /// <summary>
        /// get expected height
        /// </summary>
        /// <param name="document">the document</param>
        /// <param name="linkId">the linkId( a linkId or empty represent current link document</param>
        /// <param name="objectId">the current updated objectId</param>
        /// <param name="expectHeight">the expect height</param>
        public bool GetExpectedHeight(Document document, string linkId, string objectId, ref double expectHeight)
        {
            int docCode = document.GetHashCode();
            // Returns false, leaving expectHeight untouched, when the document has no database.
            // Otherwise the container's own result is returned.
            if (!m_docToClashDB.ContainsKey(docCode))
            {
                return false;
            }

            ClashDatabase clashDB = m_docToClashDB[docCode];
            return clashDB.m_clearanceAnalysisContainer.getExpectedHeight(linkId, objectId, ref expectHeight);

        }


        /// <summary>
        /// Store the expected height with the regions information
        /// </summary>
        /// <param name="document">Current document</param>
        /// <param name="modifiedregionExpectHeights">All the newly updated region datas for their expected height</param>
        public void StoreExpectHeightToRevit(Document document, Dictionary<string, Dictionary<string, double>> modifiedregionExpectHeights)
        {
            // Null arguments or an empty change set end the call before anything is stored.
            if (document == null || modifiedregionExpectHeights == null || modifiedregionExpectHeights.Count == 0)
            {
                return;
            }


            int docCode = document.GetHashCode();
            if (!m_docToClashDB.ContainsKey(docCode))
            {
                return;
            }
            ClashDatabase clashDB = m_docToClashDB[docCode];

            Dictionary<string, Dictionary<string, double>> regionExpectHeights = new Dictionary<string, Dictionary<string, double>>();

            Dictionary<string, Dictionary<string, double>> recordedRegionExpectHeights = clashDB.m_clearanceAnalysisContainer.getAllExpectedHeights();

            // Host-project entries take the newly modified values. Link entries take the values
            // already recorded in the container rather than the modified ones, and links the
            // container does not know are dropped. For example, with changes for the host and for
            // link L, where only L is recorded, the host's new map and L's recorded map are
            // stored.
            foreach (KeyValuePair<string, Dictionary<string, double>> kvpLinkEh in modifiedregionExpectHeights)
            {
                if (kvpLinkEh.Key == RevitCommon.CurrentProjectId)
                {
                    regionExpectHeights.Add(kvpLinkEh.Key, kvpLinkEh.Value);    
                }
                else if (recordedRegionExpectHeights.ContainsKey(kvpLinkEh.Key) )
                {
                    regionExpectHeights.Add(kvpLinkEh.Key, recordedRegionExpectHeights[kvpLinkEh.Key]);
                }
            }

            BelviLixClashDetection.ClearanceRegionSchema.StoreRegionDatasToRevit(document, regionExpectHeights);
        }


        /// <summary>
        /// calculate region groups for each region, grouping the region with the rise and fall floors below it
        /// </summary>
        /// <param name="_doc">current document</param>
        /// <param name="CurrentClashDB">current clash database</param>
        public void CalculateRegionGroups_ClearanceHeight(Document _doc, List<string> linkIds, ClashDatabase CurrentClashDB, Dictionary<string, Dictionary<string, Element>> allVirtualElements, Dictionary<string, HashSet<string>> modifedRegionByVirtualEles, Dictionary<string, HashSet<string>> invalidRegionByVirtualEles)

        {
            if (CurrentClashDB == null)
                return;

            // The group dictionary is taken from the container and is edited in place further
            // down.
            Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>> allRegionGroup = CurrentClashDB.m_clearanceAnalysisContainer.getRegionGroups();

            // Maps a project id to its document and transform. Links pass the optional linkIds
            // filter, and the host is always added under CurrentProjectId. A link that is not
            // loaded is stored with a null document and skipped when it is used.
            Dictionary<string, KeyValuePair<Document, Transform>> allDocList = new Dictionary<string, KeyValuePair<Document, Transform>>();



            ElementClassFilter selectLinkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
            IList<Element> allElements = (new FilteredElementCollector(_doc).WherePasses(selectLinkFilter).ToElements());

            foreach (Element ele in allElements)
            {
                RevitLinkInstance _ins = ele as RevitLinkInstance;
                if (_ins == null)
                {
                    continue;
                }

                if (linkIds != null && !linkIds.Contains(_ins.UniqueId))
                {
                    continue;
                }
                var linkInfo = new KeyValuePair<Document, Transform>(_ins.GetLinkDocument(), _ins.GetTotalTransform());
                allDocList.Add(ele.UniqueId, linkInfo);

            }

            // the current document
            var currentLinkInfor = new KeyValuePair<Document, Transform>(_doc, Transform.Identity);


            allDocList.Add(RevitCommon.CurrentProjectId, currentLinkInfor);

            // 1000 divided by 304.8 is about 3.28 feet, which is one metre in the API's internal
            // feet. It bounds how far a level may sit from a region's bottom for that level's
            // rise/fall floors to apply.
            double maxFloorSlopeHeight = 1000.0 / 304.8; //meter unit


            // All element profiles are cleared up front because every valid region and grouped
            // floor stores a fresh profile below.
            CurrentClashDB.m_clearanceAnalysisContainer.clearElementProfile();

            Dictionary<string, Dictionary<string, bool>> renewRegionGroupBk = new Dictionary<string, Dictionary<string, bool>>();

            foreach (var regionIdsPair in CurrentClashDB.m_clearanceAnalysisContainer.getAllObjectIdsInDraw())
            {
                string linkId = regionIdsPair.Key;
                KeyValuePair<Document, Transform> docAndTransForm = new KeyValuePair<Document, Transform>();
                if (!allDocList.TryGetValue(linkId, out docAndTransForm))
                    continue;

                Document _revitDoc = docAndTransForm.Key;
                Transform linkTrans = docAndTransForm.Value;
                if (_revitDoc == null)
                    continue;

                foreach (string regionId in regionIdsPair.Value)
                {

                    // Virtual ids, which stand for region–floor pairs, are skipped so that only
                    // real region elements are grouped.
                    if (BelviLixClashDetection.ClearanceVirtualInterface.IsVirtualElement(regionId))
                    {
                        continue;
                    }
                    Element regionElement = _revitDoc.GetElement(regionId);
                    if (regionElement == null)
                    {
                        continue;
                    }

                    if (!RevitCommon.IsRegionObjectForClearanceCheck(regionElement))
                    {
                        continue;
                    }


                    

                    // Rooms or spaces that RevitCommon reports as deleted are skipped before any
                    // geometry is read.
                    SpatialElement spatialEle = regionElement as SpatialElement;
                    if (spatialEle != null)
                    {
                        if (RevitCommon.IsRoomSpaceDeleted(spatialEle))
                        {
                            continue;
                        }
                    }


                    BoundingBoxXYZ regionBox = RevitCommon.ElementBoundingBox(regionElement, linkTrans);

                    if (regionBox == null)
                    {
                        continue;
                    }

                    bool tempValid = false;
                    // The profile is validated by extruding it 10 feet along Z. If no profile is
                    // returned or the extrusion throws, the region is treated as invalid at the
                    // end of the loop.
                    IList<CurveLoop> regionProfiles = RevitCommon.GetTargetRegionProfiles_WithLink(regionElement, linkTrans);

                    if (regionProfiles != null)
                    {
                        // easy solid creation gurantees validity
                        try
                        {
                            GeometryCreationUtilities.CreateExtrusionGeometry(regionProfiles, XYZ.BasisZ, 10.0);
                            tempValid = true;
                        }
                        catch (Exception)
                        {
                            tempValid = false;
                        }

                        if (tempValid)
                        {
                            // Caches the region's box with a thickness of 0, so later runs can
                            // compare it.
                            CurrentClashDB.m_clearanceAnalysisContainer.updateRevitElementCache(linkId,regionId, regionBox.Min, regionBox.Max, 0);

                            Dictionary<string, Dictionary<string, BoundingBoxXYZ>> cleanLevelrisefallFloors = null;
                            // Takes the first level entry, in enumeration order, whose height lies
                            // within 3.28 feet of the region's bottom. For example, with a region
                            // bottom of 10.0 and levels at 0 and 12, the difference of 2 picks
                            // level 12.
                            foreach (var item in m_allrisefallFloors)
                            {
                                if (Math.Abs(regionBox.Min.Z - item.Key) < maxFloorSlopeHeight)
                                {
                                    cleanLevelrisefallFloors = item.Value;
                                    break;
                                }
                            }

                            
                            List<KeyValuePair<string, string>> regionGroup = new List<KeyValuePair<string, string>>();

                            Dictionary<Element, Transform> eleAndTransList = new Dictionary<Element, Transform>();

                            if (cleanLevelrisefallFloors != null)
                            {
                                // Keeps only the floors whose XY box overlaps the region. When
                                // every such floor's top matches the region bottom, no floor is
                                // grouped with the region.
                                Dictionary<string, Dictionary<string, BoundingBoxXYZ>> cleanLevelrisefallFloorsWithIn = PretreatmentForRisefallFloors(cleanLevelrisefallFloors, regionBox);
                                if (!IsAllRisefallFloorsAtLevelHeight(cleanLevelrisefallFloorsWithIn, allDocList, regionBox))
                                {
                                    foreach (var linkFloorFloors in cleanLevelrisefallFloorsWithIn)
                                    {
                                        string testLinkId = linkFloorFloors.Key;
                                        KeyValuePair<Document, Transform> targetRisefallFloorDocAndTransForm = new KeyValuePair<Document, Transform>();
                                        if (allDocList.TryGetValue(testLinkId, out targetRisefallFloorDocAndTransForm))
                                        {
                                            Document risefalldoc = targetRisefallFloorDocAndTransForm.Key;
                                            Transform risefallTrans = targetRisefallFloorDocAndTransForm.Value;

                                            foreach (var targetFloor in linkFloorFloors.Value)
                                            {
                                                string targetFloorId = targetFloor.Key;
                                                BoundingBoxXYZ targetBoundingBox = targetFloor.Value;
                                                // Repeats the XY overlap test on the already
                                                // filtered set before building the pair.
                                                if (!(targetBoundingBox.Min.X > regionBox.Max.X || targetBoundingBox.Min.Y > regionBox.Max.Y ||
                                                    targetBoundingBox.Max.X < regionBox.Min.X || targetBoundingBox.Max.Y < regionBox.Min.Y))
                                                {

                                                    // The pair id combines the region's link, the region
                                                    // and the floor. It is the key under which the
                                                    // floor's cut profile, change flag and virtual
                                                    // element are recorded.
                                                    var paireId = BelviLixClashDetection.ClearanceVirtualInterface.ToVirtualObjectId(linkId, regionId, targetFloorId);

                                                    Element targetFloors = risefalldoc.GetElement(targetFloorId);
                                                    if (targetFloors != null)
                                                    {
                                                        // The floor outline is clipped to the region first
                                                        // and then reduced by any higher rise/fall floors.
                                                        // An empty result leaves the floor out of the group.
                                                        List<CurveLoop> targetprofiles = RevitCommon.GetBoundaryOfFloorCutByRegion(targetFloors as Floor, risefallTrans, regionProfiles, regionElement, linkTrans);
                                                        targetprofiles = RevitCommon.GetBoundaryOfFloorCutByHigherFloors(linkFloorFloors.Key, targetFloorId, targetBoundingBox, targetprofiles, regionBox, cleanLevelrisefallFloorsWithIn, allDocList);
                                                        if (targetprofiles != null && targetprofiles.Count != 0)
                                                        {
                                                            // The profile is stored under the floor's own link
                                                            // key, not the region's.
                                                            CurrentClashDB.m_clearanceAnalysisContainer.updateElementProfile(linkFloorFloors.Key, paireId, targetprofiles); 
                                                            eleAndTransList.Add(targetFloors, risefallTrans);
                                                            var regionPaire = new KeyValuePair<string, string>(testLinkId, paireId);
                                                            regionGroup.Add(regionPaire);

                                                            Dictionary<string, bool> modifiedRegions = null;
                                                            // renewRegionGroupBk records, per link and pair id,
                                                            // whether the floor changed. A pair met again for
                                                            // another region keeps its first flag and is not
                                                            // re-tested or added as a virtual element again.
                                                            if (renewRegionGroupBk.TryGetValue(testLinkId, out modifiedRegions))
                                                            {
                                                                if (modifiedRegions.ContainsKey(paireId))
                                                                {
                                                                    continue;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                modifiedRegions = new Dictionary<string, bool>();
                                                                renewRegionGroupBk.Add(testLinkId, modifiedRegions);
                                                            }

                                                            // IsFloorElementChanged also refreshes the cached
                                                            // box and thickness of the floor, so the flag
                                                            // reflects the difference from the previous run.
                                                            bool needSetStatus = IsFloorElementChanged(testLinkId, targetFloorId, targetFloors, risefallTrans, CurrentClashDB.m_clearanceAnalysisContainer);

                                                            modifiedRegions.Add(paireId, needSetStatus);


                                                            // When the caller supplies a map, each new pair id
                                                            // is linked to its floor element under the floor's
                                                            // link.
                                                            if (allVirtualElements != null)
                                                            {
                                                                Dictionary<string, Element> virtualElements = null;
                                                                if (!allVirtualElements.TryGetValue(testLinkId, out virtualElements))
                                                                {
                                                                    virtualElements = new Dictionary<string, Element>();
                                                                    allVirtualElements.Add(testLinkId, virtualElements);
                                                                }
                                                                if (!virtualElements.ContainsKey(paireId))
                                                                {
                                                                    virtualElements.Add(paireId, targetFloors);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }


                            // With at least one grouped floor, the region's stored profile is
                            // replaced by the region's outline cut by those floors.
                            if (eleAndTransList.Count > 0)
                            {
                                List<CurveLoop> CutObjProfilesByFloor = RevitCommon.GetBoundaryOfRegionCutByFloor(regionProfiles, regionElement, linkTrans, eleAndTransList);
                                CurrentClashDB.m_clearanceAnalysisContainer.updateElementProfile(linkId, regionId, CutObjProfilesByFloor);

                            }

                            // compare with previous 
                            List<KeyValuePair<string, string>> regionGroupOld = null;
                            Dictionary<string, List<KeyValuePair<string, string>>> linkRegionGroups = null;
                            if (allRegionGroup.TryGetValue(linkId, out linkRegionGroups))
                            {
                                linkRegionGroups.TryGetValue(regionId, out regionGroupOld);
                            }


                            bool bNeedUpdate = false;
                            // With a stored group, the region counts as unchanged only if the
                            // sizes match, no pair's floor changed, and every new pair appears in
                            // the old group. For example, an old [(L,A)] against a new [(L,A)]
                            // with A unchanged skips the region, while a new [(L,A),(L,B)]
                            // triggers an update.
                            if (regionGroupOld != null)
                            {
                                // in case there floor and roof are deleted..the region group will be changed
                                if (regionGroupOld.Count == regionGroup.Count)
                                {
                                    foreach (KeyValuePair<string, string> kvp in regionGroup)
                                    {

                                        bool isValueChanged = false;
                                        Dictionary<string, bool> modifiedRegions = null;
                                        if (renewRegionGroupBk.TryGetValue(kvp.Key, out modifiedRegions))
                                        {
                                            modifiedRegions.TryGetValue(kvp.Value, out isValueChanged);
                                        }

                                        if (isValueChanged)
                                        {
                                            bNeedUpdate = true;
                                            break;
                                        }


                                        bool findSame = false;
                                        foreach (KeyValuePair<string, string> oldKpv in regionGroupOld)
                                        {

                                            if (kvp.Key == oldKpv.Key && kvp.Value == oldKpv.Value)
                                            {
                                                findSame = true;
                                                break;
                                            }
                                        }

                                        // can't find same
                                        if (!findSame)
                                        {
                                            bNeedUpdate = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    bNeedUpdate = true;
                                }

                                // update it
                                regionGroupOld.Clear();
                                regionGroupOld.AddRange(regionGroup);

                                if (!bNeedUpdate)
                                {
                                    continue;
                                }

                            }
                            // don't have relevent
                            else
                            {

                                // A region seen for the first time gets a new group entry, and its
                                // link's group map is created when missing. It is always reported
                                // as modified.
                                regionGroupOld = new List<KeyValuePair<string, string>>();
                                regionGroupOld.AddRange(regionGroup);

                                if (linkRegionGroups == null)
                                {
                                    linkRegionGroups = new Dictionary<string, List<KeyValuePair<string, string>>>();
                                    allRegionGroup.Add(linkId, linkRegionGroups);
                                }

                                linkRegionGroups.Add(regionId, regionGroupOld);

                            }

                            // Changed regions are reported only when the caller supplied a map.
                            // Each region id is added once per link.
                            if (modifedRegionByVirtualEles == null)
                            {
                                continue;
                            }

                            HashSet<string> modifiedRegionIds = null;
                            if (!modifedRegionByVirtualEles.TryGetValue(linkId, out modifiedRegionIds))
                            {
                                modifiedRegionIds = new HashSet<string>();
                                modifedRegionByVirtualEles.Add(linkId, modifiedRegionIds);
                            }
                            if (modifiedRegionIds.Contains(regionId))
                            {
                                continue;
                            }

                            modifiedRegionIds.Add(regionId);


                            // Valid regions end here, so only regions without a usable profile
                            // reach the invalid handling below.
                            continue;
                        }
                    }

                    // if don't have valid region 
                    if(invalidRegionByVirtualEles != null)
                    {
                        HashSet<string> invalidRegionIds = null;
                        if (!invalidRegionByVirtualEles.TryGetValue(linkId, out invalidRegionIds))
                        {
                            invalidRegionIds = new HashSet<string>();
                            invalidRegionByVirtualEles.Add(linkId, invalidRegionIds);
                        }

                        if (!invalidRegionIds.Contains(regionId))
                        {
                            invalidRegionIds.Add(regionId);
                        }
                    }


                    Dictionary<string, List<KeyValuePair<string, string>>> invalidLinkRegionGroups = null;
                    if (allRegionGroup.TryGetValue(linkId, out invalidLinkRegionGroups))
                    {
                        if (invalidLinkRegionGroups.ContainsKey(regionId))
                        {
                            invalidLinkRegionGroups.Remove(regionId);
                        }
                    }
                }
            }

        }

        
        /// <summary>
        /// Returns a new per-link map holding only the floors whose XY box overlaps the region.
        /// Every link gets an entry, possibly empty, and the boxes themselves are shared, not
        /// copied. For example, a floor spanning X 0 to 5 against a region spanning X 6 to 9 is
        /// left out.
        /// </summary>
        public Dictionary<string, Dictionary<string, BoundingBoxXYZ>> PretreatmentForRisefallFloors(Dictionary<string, Dictionary<string, BoundingBoxXYZ>> levelrisefallFloors, BoundingBoxXYZ regionBox)
        {
            Dictionary<string, BoundingBoxXYZ> singleLinkrisefallFloor = null;
            Dictionary<string, Dictionary<string, BoundingBoxXYZ>> copylevelrisefallFloors = new Dictionary<string, Dictionary<string, BoundingBoxXYZ>>();
            foreach (var linkFloorFloors in levelrisefallFloors)
            {
                string testLinkId = linkFloorFloors.Key;
                singleLinkrisefallFloor = null;
                if (!copylevelrisefallFloors.TryGetValue(testLinkId, out singleLinkrisefallFloor))
                {
                    singleLinkrisefallFloor = new Dictionary<string, BoundingBoxXYZ>();
                    copylevelrisefallFloors.Add(testLinkId, singleLinkrisefallFloor);
                }

                foreach (var targetFloor in linkFloorFloors.Value)
                {
                    string targetFloorId = targetFloor.Key;
                    BoundingBoxXYZ targetBoundingBox = targetFloor.Value;
                    if (!(targetBoundingBox.Min.X > regionBox.Max.X || targetBoundingBox.Min.Y > regionBox.Max.Y ||
                        targetBoundingBox.Max.X < regionBox.Min.X || targetBoundingBox.Max.Y < regionBox.Min.Y))
                    {
                        if (!singleLinkrisefallFloor.ContainsKey(targetFloorId))
                        {
                            singleLinkrisefallFloor.Add(targetFloorId, targetBoundingBox);
                        }
                    }
                }
            }

            return copylevelrisefallFloors;
        }

        /// <summary>
        /// Returns true when every XY-overlapping floor that still exists in its document has its
        /// top within 0.0001 feet of the region bottom. It also returns true for an empty set.
        /// Floors whose links are missing from allDocList, or that no longer resolve, are ignored.
        /// </summary>
        public bool IsAllRisefallFloorsAtLevelHeight(Dictionary<string, Dictionary<string, BoundingBoxXYZ>> cleanLevelrisefallFloors, Dictionary<string, KeyValuePair<Document, Transform>> allDocList , BoundingBoxXYZ regionBox)
        {
            foreach (var linkFloorFloors in cleanLevelrisefallFloors)
            {
                string testLinkId = linkFloorFloors.Key;
                KeyValuePair<Document, Transform> targetRisefallFloorDocAndTransForm = new KeyValuePair<Document, Transform>();
                if (allDocList.TryGetValue(testLinkId, out targetRisefallFloorDocAndTransForm))
                {
                    Document risefalldoc = targetRisefallFloorDocAndTransForm.Key;
                    foreach (var targetFloor in linkFloorFloors.Value)
                    {
                        string targetFloorId = targetFloor.Key;
                        BoundingBoxXYZ targetBoundingBox = targetFloor.Value;
                        if (targetBoundingBox.Min.X > regionBox.Max.X || targetBoundingBox.Min.Y > regionBox.Max.Y ||
                            targetBoundingBox.Max.X < regionBox.Min.X || targetBoundingBox.Max.Y < regionBox.Min.Y)
                        {
                            continue;

                        }
                        Element targetFloors = risefalldoc.GetElement(targetFloorId);
                        if (targetFloors != null)
                        {
                            // For example, a region bottom of 10.0 and a floor top of 10.00005
                            // still count as level, while a top of 10.01 returns false at once.
                            if (Math.Abs(regionBox.Min.Z - targetBoundingBox.Max.Z) > 0.0001)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Extend the selected regions with the regions grouped with them
        /// </summary>
        /// <param name="document">the document</param>
        /// <param name="selectedRegions">the selected regions of each link</param>
        /// <returns>the selected regions together with their grouped regions</returns>
        public Dictionary<string, HashSet<string>> GetClearanceRegionGroups(Document document, Dictionary<string, HashSet<string>> selectedRegions)
        {

            // A null or empty selection, or a document with no database, returns the input object
            // itself rather than a copy.
            if (selectedRegions == null || selectedRegions.Count == 0)
                return selectedRegions;


            int docCode = document.GetHashCode();
            if (!m_docToClashDB.ContainsKey(docCode))
            {
                return selectedRegions;
            }

            Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>> regionGroups = m_docToClashDB[docCode].m_clearanceAnalysisContainer.getRegionGroups();

     
            Dictionary<string, HashSet<string>> refineSelectedRegions = new Dictionary<string, HashSet<string>>();

            HashSet<string> tempSet = null;
            Dictionary<string, List<KeyValuePair<string, string>>> regionGroup = null;

          
            // Each selected region is copied into the result, and every pair id grouped with it is
            // added under that pair's link key. The expansion goes one level deep only. For
            // example, selecting region R in link L with group [(L,P1),(H,P2)] yields L→{R,P1} and
            // H→{P2}.
            foreach (var regionIdsPair in selectedRegions)
            {
                
                tempSet = null;
                if (!refineSelectedRegions.TryGetValue(regionIdsPair.Key, out tempSet))
                {
                    tempSet = new HashSet<string>();
                    refineSelectedRegions.Add(regionIdsPair.Key, tempSet);
                }


                regionGroup = null;
                regionGroups.TryGetValue(regionIdsPair.Key, out regionGroup);
                foreach (string regionId in regionIdsPair.Value)
                {
                   if( !tempSet.Contains( regionId) )
                    {
                       tempSet.Add(regionId);
                    }
                   

                    if (regionGroup == null || !regionGroup.ContainsKey(regionId))
                    {
                        continue;
                    }

                    foreach (KeyValuePair<string, string> kvp in regionGroup[regionId])
                    {
                        HashSet<string> groupSet = null;
                        if (!refineSelectedRegions.TryGetValue(kvp.Key, out groupSet))
                        {
                            groupSet = new HashSet<string>();
                            refineSelectedRegions.Add(kvp.Key, groupSet);
                        }
                        if (!groupSet.Contains(kvp.Value))
                        {
                            groupSet.Add(kvp.Value);
                        }
                    }



                }

              
            }



            return refineSelectedRegions;
        }




        /// <summary>
        /// If we find proper categories for the document for the newly added items, we update it
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="treeFilterCollector">the treeFilterCollector</param>
        public void UpdateCategoryAndFamilyInDoc(Document document, TreeFilterCollector treeFilterCollector)
        {
            List<string> tempList = null;
            if (document == null || treeFilterCollector == null)
            {
                return;
            }

            // Builds, for the projects chosen in the tree filter, the union of family names per
            // category, then replaces the document's previous snapshot. For example, project A
            // with category 5 → [F1] and project B with category 5 → [F1,F2] give 5 → [F1,F2].
            Dictionary<string, Dictionary<int, List<string>>> categoryAndFamilyDict = ClashInteractionManager.GetCategoryAndFamilyData2(document);
            if (categoryAndFamilyDict == null)
            {
                return;
            }

            // for each project linked file 
            List<string> projects = m_clashSettingData.GetProjectsByTreeFilter(treeFilterCollector);
            
            Dictionary<int, List<string>> newCategoryFamilies = new Dictionary<int, List<string>>();

            foreach (var cadProjectCategoryFamily in categoryAndFamilyDict)
            {
                // Projects not selected in the tree filter contribute nothing to the snapshot.
                if (!projects.Contains(cadProjectCategoryFamily.Key))
                {
                    continue;
                }

                foreach (var categoryGrouping in cadProjectCategoryFamily.Value)
                {
                    tempList = null;
                    if (!newCategoryFamilies.TryGetValue((categoryGrouping.Key), out tempList))
                    {
                        tempList = new List<string>();
                        newCategoryFamilies.Add(categoryGrouping.Key, tempList);
                    }

                    if (tempList.Count == 0)
                    {
                        tempList.AddRange(categoryGrouping.Value);
                    }
                    else
                    {
                        foreach (var name in categoryGrouping.Value)
                        {
                            // then put the new name in if its missing
                            if (!tempList.Contains(name))
                            {
                                tempList.Add(name);
                            }
                        }
                    }
                }
            }


            if(m_docToCategoryFamily == null)
            {
                m_docToCategoryFamily = new Dictionary<int, Dictionary<int, List<string>>>();
            }
            // The indexer replaces any earlier snapshot for the document, unlike Add, which would
            // throw for an existing key.
            m_docToCategoryFamily[document.GetHashCode()] = newCategoryFamilies;


        }



        /// <summary>
        /// If new elements added to the document, we need to update the corresponding treeFilter as well
        /// </summary>
        /// <param name="curDoc">current document</param>
        /// <param name="ele"> new added element</param>
        /// <returns>if the treeFIlterCollection is changed or not</returns>
        public bool UpdateClashSettingForNewAddType(Document curDoc, Element ele)
        {
            // Adds a newly placed element's category and family to the matching tree filters of
            // the document's clash settings. It returns true only when at least one filter
            // changed, and false when no snapshot exists, the element has no category or
            // discipline, the option values cannot be read, or the family is already known. The
            // snapshot itself is not updated here.
            Dictionary<int, List<string>> categoryFamilies = null;
            if (m_docToCategoryFamily == null || !m_docToCategoryFamily.TryGetValue(curDoc.GetHashCode(), out categoryFamilies))
            {
                return false;
            }

            Category cs = ele.Category;
            if (cs == null)
                return false;


            BuiltInCategory categoryId = (BuiltInCategory)ElemId.GetCategoryValue(cs.Id);
            List<ClashDiscipline> outList = RevitCategory.GetDisciplineListByCategory(categoryId);
            if (outList == null || outList.Count == 0)
            {
                return false;
            }


            OptionValue categoryOptionValue = null;
            OptionValue familyOptionValue = null;

            if (!TreeOptionValue.GetCategoryOptionValue(ele, ref categoryOptionValue) ||
                !TreeOptionValue.GetFamilyOptionValue(ele, ref familyOptionValue, false))
            {
                return false;
            }


            // do not record the same category with the same familyname
            bool newCategory = false;
            bool newFamilyName = false;
            List<string> familyNames = null;
            if (categoryFamilies.TryGetValue( (int)categoryId , out familyNames))
            {
                newCategory = false;

                // A category already in the snapshot with this family name needs no change. An
                // unseen family under a known category, or an unseen category, continues.
                if (familyNames.Contains(familyOptionValue.m_value))
                {
                    return false;
                }
                else
                {
                    // we need to modify the clash_Setting
                    newFamilyName = true;
                }
            }
            else
            {
                newCategory = true;
            }


            TreeFilterCollector treeFilterCollector = m_clashSettingData.GetTreeFilterCollector(curDoc.GetHashCode());
            if (treeFilterCollector == null)
                return false;


            List<TreeIndex> allMatchedIndex = new List<TreeIndex>();
            // Architectural and structural disciplines map only to Selection B filters.
            // Ventilation, piping, electrical and generic model map to both the A and the B
            // filter. A filter index is used only when the collector contains it.
            foreach (ClashDiscipline discipline in outList)
            {

                if (discipline == ClashDiscipline.Architectural)
                {
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionBArchitectural))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionBArchitectural);
                    }
                   
                }
                else if (discipline == ClashDiscipline.Structural)
                {
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionBStructural))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionBStructural);
                    }
                   
                }
                else if (discipline == ClashDiscipline.Ventilation)
                {
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionAVentilation))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionAVentilation);
                    }
                        
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionBVentilation))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionBVentilation);
                    }
                }


                else if (discipline == ClashDiscipline.Piping)
                {
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionAPiping))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionAPiping);
                    }
                        
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionBPiping))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionBPiping);
                    }
                }
                else if (discipline == ClashDiscipline.Electrical)
                {
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionAElectrical))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionAElectrical);
                    }
                        
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionBElectrical))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionBElectrical);
                    }
                }
                else if(discipline == ClashDiscipline.GenericModel)
                {
                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionAGenericModel))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionAGenericModel);
                    }

                    if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SelectionBGenericModel))
                    {
                        allMatchedIndex.Add(TreeIndex.SelectionBGenericModel);
                    }

                }
               
            }
            bool result = false;

            Dictionary<TreeOption, OptionValue> options = new Dictionary<TreeOption, OptionValue>();
            options.Add(TreeOption.Category, categoryOptionValue);
            options.Add(TreeOption.Family, familyOptionValue);



            if(newCategory)
            {
                foreach(var index in allMatchedIndex)
                {
                    // The call is placed before the OR so that every matched filter is updated,
                    // instead of stopping after the first success.
                    result = treeFilterCollector.m_allFilters[index].AddIntoTreeFilter(options) || result;
                }
            }
            else if (newFamilyName)
            {
                foreach (var index in allMatchedIndex)
                {
                    TreeFilter filter = treeFilterCollector.m_allFilters[index];

                    List<string> tempValues = filter.GetValuesByTreeOption(TreeOption.Category);
                    // For a new family in a known category, only filters that already list this
                    // category receive the category and family.
                    if(tempValues != null && tempValues.Contains( categoryOptionValue.m_value))
                    {
                        result = filter.AddIntoTreeFilter(options) || result;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Get the bounding box of an element used in the grid clearance analysis, null if the element is not used
        /// </summary>
        /// <param name="ele">the element</param>
        /// <param name="linkTrans">the link transformation</param>
        /// <returns>the bounding box</returns>
        private BoundingBoxXYZ GetBoundingBoxForElementInGridClearanceAnalysis(Element ele, Transform linkTrans)
        {
            
            // Returns the box of an element used as a clearance obstruction, in host coordinates
            // and padded by insulation thickness. It returns null when the element is excluded: it
            // is an insulation, it has no category, it is not in any Selection B of the clearance
            // filter, it fails the system filter, it is a nested or builders-work family instance,
            // or it is an IFC port or opening.
            if (ele == null)
            {
                return null;
            }

            Category category = ele.Category;
            if (category == null)
            {
                return null;
            }

            BuiltInCategory categoryElementType = (BuiltInCategory)ElemId.GetCategoryValue(category.Id);
            
            if (categoryElementType != BuiltInCategory.OST_DuctInsulations && categoryElementType != BuiltInCategory.OST_PipeInsulations)
            {
                TreeFilterCollector treeFilterCollector = m_clearanceSettingData.GetTreeFilterCollector(m_curDoc.GetHashCode());


                bool bSelectionTargetElement = false;
                bool bIgnoreUnfilteredIndication = true;
                // bIgnoreUnfilteredIndication receives the target flag, so an element outside
                // every Selection B filter yields null.
                if (!FilterElementBySelection_Clearance(treeFilterCollector, ele, ref bSelectionTargetElement, ref bIgnoreUnfilteredIndication))
                {   return null;    }

                if (!bIgnoreUnfilteredIndication)
                {   return null;    }


                if (!FilterElementBySystem(treeFilterCollector, ele))
                {
                    return null;
                }


                // The exact type test means only plain FamilyInstance objects are checked for
                // nesting and builders-work openings.
                if (ele.GetType() == typeof(FamilyInstance))
                {
                    FamilyInstance ins = ele as FamilyInstance;
                    if (ins != null)
                    {
                        if (ins.SuperComponent != null)
                        {
                            return null;
                        }

                        if (RevitCommon.IsMagiBuildersworkOpenings(ins))
                        {
                            return null;
                        }
                    }
                }


                bool isIFCModel = RevitCommon.IsIFCModel(ele);
                if (ele.GetType() == typeof(DirectShape) && isIFCModel)
                {
                    if (RevitCommon.IsIFCPort(ele) || RevitCommon.IsIFCOpening(ele))
                    {
                        return null;
                    }
                }



                BoundingBoxXYZ bb = null;

                // MEP curves and fittings use the element's model bounding box. Other categories
                // use a box computed from solids and meshes with an identity transform.
                switch (categoryElementType)
                {
                    case BuiltInCategory.OST_PipeCurves:
                    case BuiltInCategory.OST_PipeFitting:
                    case BuiltInCategory.OST_DuctCurves:
                    case BuiltInCategory.OST_DuctFitting:
                    case BuiltInCategory.OST_CableTray:
                    case BuiltInCategory.OST_CableTrayFitting:
                    case BuiltInCategory.OST_Conduit:
                    case BuiltInCategory.OST_ConduitFitting:
                        bb = ele.get_BoundingBox(null);
                        break;
                    default:
                        bb = RevitCommon.CalculateBoundingBoxBySolidAndMesh(ele, Transform.Identity);
                        break;
                }

                if (bb == null)
                {
                    return null;
                }

                XYZ tempBBMinPoint = bb.Min;
                XYZ tempBBMaxPoint = bb.Max;

                // For a non-identity link transform, RevitCommon.GetBoundingBoxCoor rewrites the
                // corners into host coordinates. Otherwise the original corners are used.
                if (linkTrans != null)
                {
                    if (!linkTrans.IsIdentity)
                    {
                        RevitCommon.GetBoundingBoxCoor(bb, linkTrans, ref tempBBMinPoint, ref tempBBMaxPoint);
                    }
                }

                double ignoreDistance = 0;
                // Pipes, ducts and their fittings and accessories read the insulation thickness
                // parameter. A missing or empty value leaves the padding at 0.
                if (categoryElementType == BuiltInCategory.OST_PipeCurves ||
                    categoryElementType == BuiltInCategory.OST_PipeAccessory ||
                    categoryElementType == BuiltInCategory.OST_PipeFitting ||
                    categoryElementType == BuiltInCategory.OST_DuctCurves ||
                    categoryElementType == BuiltInCategory.OST_DuctAccessory ||
                    categoryElementType == BuiltInCategory.OST_DuctFitting)
                {
                    Parameter thres = ele.get_Parameter(InsulationThicknessParameter);
                    if (thres != null)
                    {
                        if (thres.HasValue)
                        {
                            ignoreDistance = thres.AsDouble();
                        }
                    }
                }



                // The thickness pads all six sides. For example, a pipe box from (0,0,9) to
                // (1,1,10) with thickness 0.1 becomes (-0.1,-0.1,8.9) to (1.1,1.1,10.1).
                double maxX = tempBBMaxPoint.X + ignoreDistance;
                double maxY = tempBBMaxPoint.Y + ignoreDistance;
                double maxZ = tempBBMaxPoint.Z + ignoreDistance;

                double minX = tempBBMinPoint.X - ignoreDistance;
                double minY = tempBBMinPoint.Y - ignoreDistance;
                double minZ = tempBBMinPoint.Z - ignoreDistance;

                // The padded corners are written back into bb, which is the object returned.
                bb.Min = new XYZ(minX, minY, minZ);
                bb.Max = new XYZ(maxX, maxY, maxZ);

                return bb;

            }

            return null;
        }




        /// <summary>
        /// Determine if element meets treeFilter or not
        /// </summary>
        /// <param name="treeFilterCollector"></param>
        /// <param name="ele"></param>
        /// <returns></returns>
        private bool FilterElementBySystem(TreeFilterCollector treeFilterCollector, Element ele)
        {

            // The element passes when there is no filter, when neither system filter exists, or
            // when no system value can be read for it. Otherwise it must meet the piping or the
            // ventilation system filter.
            if (treeFilterCollector == null || treeFilterCollector.m_allFilters == null)
            {
                return true;
            }
            if (!(treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SystemPiping) ||
               treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SystemVentilation)))
            {
                return true;
            }


            OptionValue systemOptionValue = null;
            if (!TreeOptionValue.GetSystemOptionValue(ele, ref systemOptionValue))
            {
                return true;
            }
            Dictionary<TreeOption, OptionValue> optionDictionary = new Dictionary<TreeOption, OptionValue>();
            optionDictionary.Add(TreeOption.System, systemOptionValue);

            bool bResult = false;
            if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SystemPiping)
                && treeFilterCollector.m_allFilters[TreeIndex.SystemPiping].IsMeetTreeFilter(optionDictionary))
            {
                bResult = true;
            }
            else if (treeFilterCollector.m_allFilters.ContainsKey(TreeIndex.SystemVentilation)
                && treeFilterCollector.m_allFilters[TreeIndex.SystemVentilation].IsMeetTreeFilter(optionDictionary))
            {
                bResult = true;
            }

            return bResult;
        }


        /// <summary>
        /// Judge where this object belongs(Selection A/Selection B),source or target
        /// </summary>
        /// <param name="treeFilterCollector"></param>
        /// <param name="ele"></param>
        /// <param name="bSource"></param>
        /// <param name="bTarget">True indicates ignore unfiltered object, otherwise not</param>
        /// <returns></returns>
        private bool FilterElementBySelection(TreeFilterCollector treeFilterCollector, Element ele, ref bool bSource, ref bool bTarget)
        {

            // With filters, the element's category and family values, or unknown placeholders when
            // they cannot be read, are tested against every Selection A filter for bSource and
            // every Selection B filter for bTarget. The method returns false only when both are
            // false. Without filters it always returns true, with MEP elements marked as source
            // and target and all other elements as target only.
            OptionValue categoryOptionValue = null;
            OptionValue familyOptionValue = null;

            if (treeFilterCollector != null && treeFilterCollector.m_allFilters != null)
            {
                Dictionary<TreeOption, OptionValue> optionDictionary = new Dictionary<TreeOption, OptionValue>();
                categoryOptionValue = null;
                if (!TreeOptionValue.GetCategoryOptionValue(ele, ref categoryOptionValue))
                {
                    categoryOptionValue = new OptionValue();
                    categoryOptionValue.m_value = TreeOptionValue.UnknownValue;
                    categoryOptionValue.m_value = TreeOptionValue.UnknownDisplayName;
                }
                optionDictionary.Add(TreeOption.Category, categoryOptionValue);


                familyOptionValue = null;
                if (!TreeOptionValue.GetFamilyOptionValue(ele, ref familyOptionValue, false))
                {
                    familyOptionValue = new OptionValue();
                    familyOptionValue.m_value = TreeOptionValue.UnknownValue;
                    familyOptionValue.m_value = TreeOptionValue.UnknownDisplayName;
                }
                optionDictionary.Add(TreeOption.Family, familyOptionValue);




                // source selection = Selection A

                bSource = false;

                List<TreeIndex> aSelections = new List<TreeIndex>();
                aSelections.Add(TreeIndex.SelectionAPiping);
                aSelections.Add(TreeIndex.SelectionAVentilation);
                aSelections.Add(TreeIndex.SelectionAElectrical);
                aSelections.Add(TreeIndex.SelectionAGenericModel);

                for (int i = 0; i < aSelections.Count; i++)
                {
                    TreeIndex index = aSelections[i];
                    if (treeFilterCollector.m_allFilters.ContainsKey(index) &&
                        treeFilterCollector.m_allFilters[index].IsMeetTreeFilter(optionDictionary))
                    {
                        bSource = true;
                        break;
                    }
                }


                // selection B = target selection

                bTarget = false;
                List<TreeIndex> bSelections = new List<TreeIndex>();
                bSelections.Add(TreeIndex.SelectionBPiping);
                bSelections.Add(TreeIndex.SelectionBVentilation);
                bSelections.Add(TreeIndex.SelectionBElectrical);
                bSelections.Add(TreeIndex.SelectionBArchitectural);
                bSelections.Add(TreeIndex.SelectionBStructural);
                bSelections.Add(TreeIndex.SelectionBGenericModel);

                for (int i = 0; i < bSelections.Count; i++)
                {
                    TreeIndex index = bSelections[i];

                    if (treeFilterCollector.m_allFilters.ContainsKey(index) &&
                        treeFilterCollector.m_allFilters[index].IsMeetTreeFilter(optionDictionary))
                    {
                        bTarget = true;
                        break;
                    }

                    
                }


                if (bTarget == false && bSource == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                
                if (RevitCommon.IsMEPElement(ele))
                {
                    bSource = true;
                    bTarget = true;
                   
                }
                else 
                {
                    bSource = false;
                    bTarget = true;

                }


                return true;
            }
        }





        private bool FilterElementBySelection_Clearance(TreeFilterCollector treeFilterCollector, Element ele, ref bool bSource, ref bool bTarget)
        {

            // Clearance variant: the family value is read with the flag set to true, and only
            // Selection B filters are tried (piping, ventilation, electrical, other,
            // architectural, structural). bSource is always false, so the return value equals
            // bTarget when filters exist. Without filters it returns true with bTarget set.
            OptionValue categoryOptionValue = null;
            OptionValue familyOptionValue = null;

            if (treeFilterCollector != null && treeFilterCollector.m_allFilters != null)
            {
                Dictionary<TreeOption, OptionValue> optionDictionary = new Dictionary<TreeOption, OptionValue>();
                categoryOptionValue = null;
                if (!TreeOptionValue.GetCategoryOptionValue(ele, ref categoryOptionValue))
                {
                    categoryOptionValue = new OptionValue();
                    categoryOptionValue.m_value = TreeOptionValue.UnknownValue;
                    categoryOptionValue.m_value = TreeOptionValue.UnknownDisplayName;
                }
                optionDictionary.Add(TreeOption.Category, categoryOptionValue);


                familyOptionValue = null;
                if (!TreeOptionValue.GetFamilyOptionValue(ele, ref familyOptionValue, true))
                {
                    familyOptionValue = new OptionValue();
                    familyOptionValue.m_value = TreeOptionValue.UnknownValue;
                    familyOptionValue.m_value = TreeOptionValue.UnknownDisplayName;
                }
                optionDictionary.Add(TreeOption.Family, familyOptionValue);




                // clearance analysis only uses Selection B

                bSource = false;

                bTarget = false;
                List<TreeIndex> bSelections = new List<TreeIndex>();
                bSelections.Add(TreeIndex.SelectionBPiping);
                bSelections.Add(TreeIndex.SelectionBVentilation);
                bSelections.Add(TreeIndex.SelectionBElectrical);
                bSelections.Add(TreeIndex.SelectionBOther);
                bSelections.Add(TreeIndex.SelectionBArchitectural);
                bSelections.Add(TreeIndex.SelectionBStructural);

                for (int i = 0; i < bSelections.Count; i++)
                {
                    TreeIndex index = bSelections[i];

                    if (treeFilterCollector.m_allFilters.ContainsKey(index) &&
                        treeFilterCollector.m_allFilters[index].IsMeetTreeFilter(optionDictionary))
                    {
                        bTarget = true;
                        break;
                    }
                }


                if (bTarget == false && bSource == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {

                bSource = false;
                bTarget = true; // IS ALWAYS TARGET

                return true;
            }
        }



        /// <summary>
        /// Determine if element meets treesfilter by pipeSize or not
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        private bool FilterElementByPipeSize(Element ele)
        {
            // Only objects whose runtime type is exactly Pipe are tested. A diameter below the
            // configured soft-clash piping threshold excludes the pipe. For example, a 0.05
            // diameter against a 0.1 threshold returns false. The threshold comes from m_curDoc's
            // settings.
            if (ele.GetType() == typeof(Pipe))
            {
                Pipe pipe = ele as Pipe;
                ClashSettingData clashSettingData = m_clashSettingData;
                if (pipe.Diameter < clashSettingData.GetConfigureData(m_curDoc.GetHashCode()).m_softClashPipingLessThan)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Determine if element meets treefFilter by conduitSize or not
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        private bool FilterElementByConduitSize(Element ele)
        {
            // Same rule for objects of exact type Conduit, using the conduit threshold.
            if (ele.GetType() == typeof(Conduit))
            {
                Conduit conduit = ele as Conduit;
                ClashSettingData clashSettingData = m_clashSettingData;
                if (conduit.Diameter < clashSettingData.GetConfigureData(m_curDoc.GetHashCode()).m_softClashConduitLessThan)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Determine if the object is inluded in the closedworkset
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="curDoc"></param>
        /// <returns></returns>
        private bool FilterElementByClosedworksetOption(Element ele, Document curDoc)
        {
            // The element is included when the closed-workset setting is on, when it comes from a
            // linked document, or when it has no valid workset. Otherwise it is included only if
            // its workset, looked up in curDoc's workset table, is open. Null inputs are included.
            if (ele != null && curDoc != null)
            {
                // if the setting is ON, include all the closed workset objects
                if (m_clashSettingData.GetInculdeClosedWorkset(curDoc.GetHashCode()))
                {
                    return true;
                }
                // file is linked...
                if (ele.Document.IsLinked)
                {
                    return true;
                }

                // if the setttign is off, do not add the closed workset's item into the view
                WorksetId worksetID = ele.WorksetId;
                if (worksetID != null && (worksetID != WorksetId.InvalidWorksetId))
                {
                    WorksetTable worksetTable = curDoc.GetWorksetTable();
                    if (worksetTable != null)
                    {
                        if (!(worksetTable.GetWorkset(worksetID).IsOpen))
                        {
                            return false;
                        }

                        return true;
                    }
                }


                return true;
            }

            return true;
        }


        /// <summary>
        /// Store the link transformation, returns true if it is new or changed
        /// </summary>
        /// <param name="docCode"></param>
        /// <param name="linkId"></param>
        /// <param name="trans"></param>
        private bool UpdateLinkTransformBak(int docCode, string linkId, Transform trans)
        {
            // Stores the transform and returns true for a new document, a new link, or a transform
            // that is not AlmostEqual to the stored one. An unchanged transform returns false but
            // is still overwritten.
            if (!m_docToLinkTransList.ContainsKey(docCode))
            {
                Dictionary<string, Transform> tempDictionary = new Dictionary<string, Transform>();
                m_docToLinkTransList.Add(docCode, tempDictionary);

                tempDictionary.Add(linkId, trans);
                return true;
            }

            Dictionary< string, Transform > tempLinkMap = m_docToLinkTransList[docCode];
            if (tempLinkMap.ContainsKey(linkId))
            {
                bool returnValue = tempLinkMap[linkId].AlmostEqual(trans) ? false : true;
                tempLinkMap[linkId] = trans;
                return returnValue;
            }

            tempLinkMap.Add(linkId, trans);
            return true;
        }


        /// <summary>
        /// Remove the stored link transformation
        /// </summary>
        /// <param name="docCode"></param>
        /// <param name="linkId"></param>
        private void DeleteLinkTransformBak(int docCode, string linkId)
        {
            // Removing a link from a document with no stored entries does nothing.
            if (m_docToLinkTransList.ContainsKey(docCode))
            {
                m_docToLinkTransList[docCode].Remove(linkId);
            }
        }

        /// <summary>
        /// Get soft clash tolerance
        /// </summary>
        /// <param name="rvtElement"></param>
        /// <param name="widthSoftClashTolerance"></param>
        /// <param name="topHeightSoftClashTolerance"></param>
        /// <param name="botHeightSoftClashTolerance"></param>
        private void GetSoftClashTolerance(Element rvtElement, ref double widthSoftClashTolerance,
            ref double topHeightSoftClashTolerance, ref double botHeightSoftClashTolerance)
        {
            // All three outputs are zeroed first, so every early return leaves a tolerance of 0.
            widthSoftClashTolerance = 0;
            topHeightSoftClashTolerance = 0;
            botHeightSoftClashTolerance = 0;


            // When soft clashes are not supported, every element keeps a zero tolerance.
            if (!ClashSettingData.IsSupportSoftClash())
            {
                return;
            }

            ConfigureData config = m_clashSettingData.GetConfigureData(m_curDoc.GetHashCode());
            if (config == null) return;

            if (rvtElement != null)
            {
                Category category = rvtElement.Category;
                if (category == null)
                {
                    return;
                }

                BuiltInCategory categoryId = (BuiltInCategory)ElemId.GetCategoryValue(category.Id);
                if (categoryId == BuiltInCategory.OST_DuctCurves ||
                    categoryId == BuiltInCategory.OST_DuctInsulations ||
                    categoryId == BuiltInCategory.OST_DuctFitting)
                {
                    // Ducts, duct insulation and duct fittings use the ventilation value for
                    // width, top and bottom. Math.Abs makes a negative setting act as its positive
                    // value.
                    widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfVentilation);
                    topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfVentilation);
                    botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfVentilation);
                }
                else if (categoryId == BuiltInCategory.OST_PipeCurves ||
                    categoryId == BuiltInCategory.OST_PipeInsulations ||
                    categoryId == BuiltInCategory.OST_PipeFitting)
                {
                    widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfPiping);
                    topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfPiping);
                    botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfPiping);
                }
                else if (categoryId == BuiltInCategory.OST_Conduit ||
                        categoryId == BuiltInCategory.OST_ConduitFitting)
                {
                    widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfConduit);
                    topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfConduit);
                    botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfConduit);
                }
                else if (categoryId == BuiltInCategory.OST_CableTray ||
                         categoryId == BuiltInCategory.OST_CableTrayFitting)
                {
                    // Cable trays use three separate settings: a for width, b for bottom height
                    // and c for top height.
                    widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfElectrical_a);
                    botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfElectrical_b);
                    topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfElectrical_c);
                }
                else if (rvtElement.GetType() == typeof(FabricationPart))
                {
                    // straight fabrication parts get the tolerance of their domain
                    FabricationPart fabricationPart = rvtElement as FabricationPart;
                    // Only straight fabrication parts with exactly two connectors, both End
                    // connectors, get a tolerance. Any other connector type returns with zeros.
                    if (fabricationPart == null || !fabricationPart.IsAStraight() || fabricationPart.ConnectorManager.Connectors.Size != 2)
                    {
                        return;
                    }

                    bool hasRoundConnector = false;
                    foreach (Connector connector in fabricationPart.ConnectorManager.Connectors)
                    {
                        if (connector.ConnectorType != ConnectorType.End)
                        {
                            return;
                        }

                        if (connector.Shape == ConnectorProfileType.Round)
                        {
                            hasRoundConnector = true;
                        }
                    }

                    if (fabricationPart.DomainType == ConnectorDomainType.Hvac)
                    {
                        widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfVentilation);
                        topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfVentilation);
                        botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfVentilation);
                    }
                    else if (fabricationPart.DomainType == ConnectorDomainType.Piping)
                    {
                        widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfPiping);
                        topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfPiping);
                        botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfPiping);
                    }
                    else if (fabricationPart.DomainType == ConnectorDomainType.CableTrayConduit && hasRoundConnector)
                    {
                        widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfConduit);
                        topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfConduit);
                        botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfConduit);
                    }
                    else if (fabricationPart.DomainType == ConnectorDomainType.CableTrayConduit)
                    {
                        widthSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfElectrical_a);
                        botHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfElectrical_b);
                        topHeightSoftClashTolerance = Math.Abs(config.m_softClashToleranceOfElectrical_c);
                    }
                }
            }
        }


        /// <summary>
        /// Get hard clash tolerance
        /// </summary>
        /// <param name="rvtElement"></param>
        /// <param name="hardClashTolerance"></param>
        private void GetHardClashTolerance(Element rvtElement, ref double hardClashTolerance)
        {
            // Starts at 0. MEP segments, fabrication segments, duct, pipe and cable tray fittings,
            // and any FabricationPart take the configured hard tolerance. Other categories take it
            // only when they map to disciplines and none of those is architectural or structural.
            // A category with no discipline stays at 0.
            hardClashTolerance = 0;

            ConfigureData config = m_clashSettingData.GetConfigureData(m_curDoc.GetHashCode());
            if (config == null) return;



            if (rvtElement != null)
            {
                Category category = rvtElement.Category;
                if (category == null)
                {
                    return;
                }

                if (RevitCommon.IsMEPSegmentOrFabricationPartSegment(rvtElement))
                {
                    
                    hardClashTolerance = config.m_hardClashTolerance;
                    return;
                }


                BuiltInCategory categoryId = (BuiltInCategory)ElemId.GetCategoryValue(category.Id);
                if (categoryId == BuiltInCategory.OST_DuctFitting
                    || categoryId == BuiltInCategory.OST_PipeFitting 
                    || categoryId == BuiltInCategory.OST_CableTrayFitting)
                {
                    hardClashTolerance = config.m_hardClashTolerance;
                    return;
                }

                if (rvtElement.GetType() == typeof(FabricationPart))
                {
                    hardClashTolerance = config.m_hardClashTolerance;
                    return;
                }

                List<ClashDiscipline> disciplineList = RevitCategory.GetDisciplineListByCategory(categoryId);
                if (disciplineList != null && disciplineList.Count > 0)
                {
                    // structural and architectural objects get no hard clash tolerance
                    if (!disciplineList.Contains(ClashDiscipline.Architectural) &&
                        !disciplineList.Contains(ClashDiscipline.Structural))
                    {
                        hardClashTolerance = config.m_hardClashTolerance;
                    }
                }
            }
        }


        /// <summary>
        /// Get the target category filter lists by the treeFilterCollector
        /// </summary>
        /// <param name="cateIds"></param>
        private List<ElementFilter> GetCategoryFilterByTreeFilter(List<int> cateIds)
        {
            // Null ids return null, while ids without a prepared filter are dropped, so the list
            // can come back empty. GridClearanceHeightAnalysis treats null and empty alike.
            if (cateIds == null)
            {
                return null;
            }

            List<ElementFilter> filters = new List<ElementFilter>();


            for (int i = 0; i < cateIds.Count; ++i)
            {
                int cateId = cateIds[i];
                if (m_allCategoryFilterList.ContainsKey(cateId))
                {
                    filters.Add(m_allCategoryFilterList[cateId]);
                }
            }
            return filters;
        }

        /// <summary>
        /// Get the target category filter lists for the clearance Analysis.
        /// </summary>
        /// <param name="cateIds"></param>
        /// <returns></returns>
        private List<ElementFilter> GetCategoryFilterByTreeFilter_Clearance(List<int> cateIds)
        {
            // Same lookup against the clearance filter set.
            if (cateIds == null)
            {
                return null;
            }

            List<ElementFilter> filters = new List<ElementFilter>();


            for (int i = 0; i < cateIds.Count; ++i)
            {
                int cateId = cateIds[i];
                if (m_allCategoryFilterList_Clearance.ContainsKey(cateId))
                {
                    filters.Add(m_allCategoryFilterList_Clearance[cateId]);
                }
            }
            return filters;
        }

        /// <summary>
        /// Get the view used for drawing, null if the view is not valid
        /// </summary>
        /// <param name="_doc"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        private View GetReferencedView(Document _doc, View view)
        {
            // The document argument is not read. The view is returned while valid and null
            // otherwise.
            if (view.IsValidObject)
            {
                return view;
            }
            return null;
        }

        /// <summary>
        /// Get all the realtime views
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private List<View> GetRealTimeViews(Document doc)
        {
            // An explicit view range in the clash settings takes precedence: its ids are resolved
            // and views that no longer exist are skipped.
            var viewRange = m_clashSettingData.GetViewRange(doc.GetHashCode());
            if (viewRange != null && viewRange.Count > 0)
            {
                List<View> viewRange1 = new List<View>();
                foreach (var item1 in viewRange)
                {

                    View itemView = doc.GetElement(ElemId.Create(item1)) as View;
                    if (itemView != null)
                    {
                        viewRange1.Add(itemView);
                    }
                }

                return viewRange1;

            }



            //update avaiable elements if they exist
            View tempView = null;
            int docCode = doc.GetHashCode();

            if (!m_docToAvailableViews.ContainsKey(docCode))
            {
                m_docToAvailableViews.Add(docCode, new Dictionary<long, View>());
            }
            Dictionary<long, View> availableViews = m_docToAvailableViews[docCode];

           
            // Otherwise the active view is cached when its type is supported. tempView always ends
            // up as the active view, so the key that is checked and the key that is added are the
            // same.
            if (doc.ActiveView.ViewType == ViewType.FloorPlan
                    || doc.ActiveView.ViewType == ViewType.CeilingPlan
                    || doc.ActiveView.ViewType == ViewType.Section
                    || doc.ActiveView.ViewType == ViewType.ThreeD)
            {
                View realTimeDrawingView = doc.ActiveView;

                if (realTimeDrawingView.IsValidObject )
                {
                    tempView = realTimeDrawingView;
                }

                if(tempView == null)
                {
                    tempView = doc.ActiveView;
                }

                if (!availableViews.ContainsKey(ElemId.GetValue(tempView.Id)))
                {
                    availableViews.Add(ElemId.GetValue(doc.ActiveView.Id), doc.ActiveView);
                }
            }

            

            // Cached views that have become invalid are filtered out of the result but stay in the
            // cache.
            List<View> finalViews = new List<View>();
            foreach (View tempv in availableViews.Values)
            {
                if (tempv.IsValidObject)
                {
                    finalViews.Add(tempv);
                }
            }

            
            return finalViews;
            
        }


        /// <summary>
        /// Initialize the correct data for the grid for the clearance Analysis
        /// </summary>
        private void InitialDocumentPublicData_Clearance(Document _doc, List<BoundingBoxXYZ> roofBoundingBoxList, List<BoundingBoxXYZ> floorBoundingBoxList)
        {
            // Rebuilds the sorted level list, the roof/floor box list and the rise/fall floor
            // index for the host and for each loaded link selected in the clearance tree filter.
            // Roof boxes go to roofBoundingBoxList and floor boxes to floorBoundingBoxList when
            // those are given. The project list returned for the tree filter must not be null.
            if (_doc != null)
            {
                ClearanceSettingData clearanceSettingData = m_clearanceSettingData;
                ClearanceConfigureData configData = clearanceSettingData.GetConfigureData(_doc.GetHashCode());

                m_allLevelsSortedbyHeight = RevitCommon.GetLevelListSortedByHeight(_doc, clearanceSettingData);
                m_roofAndFloorBoundingBoxList = new List<BoundingBoxXYZ>();
                m_allrisefallFloors = new Dictionary<double, Dictionary<string, Dictionary<string, BoundingBoxXYZ>>>();


                TreeFilterCollector treeFilterCollector = clearanceSettingData.GetTreeFilterCollector(_doc.GetHashCode());
                List<string> projectsToUseInAnalysis = clearanceSettingData.GetProjectsByTreeFilter(treeFilterCollector);
                
                

                // GET ALL THE OBJECTS, INCLUDING LINK OBJECTS
                ElementClassFilter selectLinkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                IList<Element> allElements = (new FilteredElementCollector(_doc).WherePasses(selectLinkFilter).ToElements());
                // null stands for the current document
                allElements.Add(null);



                foreach (Element ele in allElements)
                {
                    string pId = RevitCommon.CurrentProjectId;
                    Document _rvtDoc = _doc;
                    Transform _linkTrans = Transform.Identity;
                    if (ele != null)
                    {
                        RevitLinkInstance _ins = ele as RevitLinkInstance;
                        pId = _ins.UniqueId;
                        _linkTrans = _ins.GetTotalTransform();
                        _rvtDoc = _ins.GetLinkDocument();
                    }
                    if (_rvtDoc == null) continue;
                    if (!projectsToUseInAnalysis.Contains(pId)) continue;



                    FilteredElementCollector allRoofCollector = new FilteredElementCollector(_rvtDoc)
                        .OfClass(typeof(RoofBase));
                    // Every roof contributes its host-coordinate box to both the caller's roof
                    // list and the shared roof/floor list.
                    foreach (Element roofEle in allRoofCollector)
                    {
                        RoofBase roofBase = (RoofBase)roofEle;
                        BoundingBoxXYZ bb = RevitCommon.ElementBoundingBox(roofBase, _linkTrans);
                        if (bb == null) continue;
                        if (roofBoundingBoxList != null)
                            roofBoundingBoxList.Add(bb);
                        m_roofAndFloorBoundingBoxList.Add(bb);
                    }

                    // now all the floors...
                    FilteredElementCollector allFloorCollector = new FilteredElementCollector(_rvtDoc)
                        .OfClass(typeof(Floor));
                    foreach (Element floorEle in allFloorCollector)
                    {
                        Floor floor = (Floor)floorEle;
                        BoundingBoxXYZ bb = RevitCommon.ElementBoundingBox(floor, _linkTrans);
                        if (bb == null) continue;

                        // Sloped floors are left out of all floor lists and of the rise/fall
                        // index.
                        if (RevitCommon.IsSlopeFloor(floor, _linkTrans)) continue;

                        m_roofAndFloorBoundingBoxList.Add(bb);
                        if (floorBoundingBoxList != null)
                            floorBoundingBoxList.Add(bb);

                        List< Level > tempList = m_allLevelsSortedbyHeight;
                        if (tempList != null && m_allrisefallFloors != null)
                        {
                            // When rise/fall floors are enabled, each level whose elevation, with
                            // the floor's top, passes RevitCommon.IsRiseOrFallFloor for the
                            // configured highest rise and lowest fall records the floor under that
                            // level and its project. A floor already recorded there is not added
                            // twice.
                            foreach (Level levelback in tempList)
                            {
                                double floorHeight = levelback.ProjectElevation;
                                if (configData.m_bIsEnableRiseFallFloor && RevitCommon.IsRiseOrFallFloor(floorHeight, bb.Max.Z, configData.m_highestRiseFloor, configData.m_lowestFallFloor))
                                {
                                    Dictionary<string, Dictionary<string, BoundingBoxXYZ>> levelrisefallFloors = null;
                                    if (!m_allrisefallFloors.TryGetValue(floorHeight, out levelrisefallFloors))
                                    {
                                        levelrisefallFloors = new Dictionary<string, Dictionary<string, BoundingBoxXYZ>>();
                                        m_allrisefallFloors.Add(floorHeight, levelrisefallFloors);
                                    }
                                    Dictionary<string, BoundingBoxXYZ> linkLevelrisefallFloors = null;
                                    if (!levelrisefallFloors.TryGetValue(pId, out linkLevelrisefallFloors))
                                    {
                                        linkLevelrisefallFloors = new Dictionary<string, BoundingBoxXYZ>();
                                        levelrisefallFloors.Add(pId, linkLevelrisefallFloors);
                                    }

                                    if (!linkLevelrisefallFloors.ContainsKey(floor.UniqueId))
                                    {
                                        linkLevelrisefallFloors.Add(floor.UniqueId, bb);
                                    }

                                }
                            }
                        }
                    }
                }



            }
        }

        /// <summary>
        /// When compare twice calculated region values and element proofile, weather they are changed
        /// </summary>
        /// <param name="linkId">linkId </param>
        /// <param name="objectId">object Id</param>
        /// <param name="ele">element</param>
        /// <param name="linkTrans">link transformation</param>
        /// <param name="clearanceDB">previous calculated information</param>
        /// <returns>bool</returns>
        private bool IsFloorElementChanged(string linkId, string objectId, Element ele, Transform linkTrans, BelviLixClashDetection.ClearanceAnalysisContainer clearanceDB)
        {
            // Computes the floor's box and thickness and hands them to updateRevitElementCache,
            // returning its result as the change flag. The cache is refreshed as a side effect.
            BoundingBoxXYZ bb = RevitCommon.ElementBoundingBox(ele, linkTrans);

            double thickness = 0.0;
            Parameter thres = ele.get_Parameter(FloorThicknessParameter);
            if (thres != null)
            {
                if (thres.HasValue)
                {
                    thickness = thres.AsDouble();
                }
            }

            return clearanceDB.updateRevitElementCache(linkId,objectId, bb.Min, bb.Max, thickness);
        }

        /// <summary>
        /// Release the resources held by the clash manager
        /// </summary>
        private void ReleaseResources()
        {
        }

        /// <summary>
        /// This function is used to dispose the clash manager
        /// </summary>
        /// <param name="disposing">true when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            // Resources are released only on an explicit Dispose, not from a finalizer path.
            if (disposing)
            {
                ReleaseResources();
            }
        }



        /// <summary>
        /// Public implemetation of the IDisposable interface
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization after Dispose(true) follows the standard IDisposable
            // pattern.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
