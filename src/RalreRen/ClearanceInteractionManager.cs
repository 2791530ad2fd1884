/*
 * Connects clearance checking to Revit. It resolves host or linked elements by identifier into
 * labels and boxes, lets the user pick or collect rooms, spaces and filled regions, builds a named
 * 3D section view around a box and draws overlays in it, and lists projects, category/family types
 * and MEP system types for tree views. A document is addressed by a string key:
 * RevitCommon.CurrentProjectId for the host, or a RevitLinkInstance UniqueId for a link. The
 * selection methods produce that key, and the lookup and drawing methods resolve it back through
 * the string overload of GetElement. DrawClearanceSectionView and ClearDrawingInSectionView share
 * two static maps from a document hash to a registered DirectContext3D server id. The
 * bool-returning methods marshal their result as a single byte for callers across the interop
 * boundary.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using RevitColor = Autodesk.Revit.DB.Color;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB.Structure;
using System.Runtime.InteropServices;
using System.Collections;


namespace RalreRen
{
    /// <summary>
    /// Every member is static and works on the document passed in; the only shared state is the two
    /// server-id maps, whose entries are kept apart by the document's hash code.
    /// </summary>
    public class ClearanceInteractionManager
    {
        /// <summary>
        /// Resolves one region element (room, space, filled region or floor) and fills in its Revit
        /// id, a display label and an axis-aligned box. Returns false when the document, link
        /// document or element cannot be found, when the element is of any other class, or when no
        /// box can be obtained. Outputs written before such a false, such as linkDocName and rvtId,
        /// stay written. floorText and regionText are label prefixes supplied by the caller.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool GetRegionElementPPs(
            Document doc, 
            string linkId, 
            string objectId, 
            ref string linkDocName,          
            ref ElementId rvtId,
            ref string des,
            ref XYZ boxMin, 
            ref XYZ boxMax,
            string floorText,
            string regionText)
        {
            if (doc == null)
                return false;

            // Start from the host with an identity transform. These stay in force if linkId is the
            // host key or does not resolve to a link instance.
            Document linkDoc = doc;
            Transform transform = Transform.Identity;
            linkDocName = RevitCommon.CurrentProjectId;
            if (linkId != RevitCommon.CurrentProjectId)
            {
                // linkId is the link instance's UniqueId, the same key SelectRegionObjects stores,
                // so the string overload of GetElement is used here.
                RevitLinkInstance rli = doc.GetElement(linkId) as RevitLinkInstance;
                if (rli != null)
                {
                    linkDoc = rli.GetLinkDocument();
                    transform = rli.GetTransform();
                    linkDocName = linkDoc.Title;
                }
            }
            // GetLinkDocument gives null for a link that is not loaded, which ends the lookup
            // here.
            if (linkDoc == null)
                return false;

            // objectId passes through ToRealObjectId before lookup. The element is searched in the
            // link's own document, so its id and box stay in link coordinates until transformed at
            // the end.
            Element elem = linkDoc.GetElement(BelviLixClashDetection.ClearanceVirtualInterface.ToRealObjectId(objectId));
            if (elem == null)
                return false;
            rvtId = elem.Id;

            BoundingBoxXYZ box = null;
            // This is an exact type comparison: only elements whose runtime class is exactly Room,
            // Space, FilledRegion or Floor are accepted, checked in that order.
            if (elem.GetType() == typeof(Room))
            {
                Room room = elem as Room;
                // The label is name and number joined by a hyphen; for example, name Office and
                // number 101 give Office-101.
                string roomName = elem.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                string roomNumber = room.Number;
                des = roomName + "-" + roomNumber;
                box = elem.get_BoundingBox(null);
            }
            else if (elem.GetType() == typeof(Space))
            {
                Space space = elem as Space;
                string spaceName = elem.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                string spaceNumber = space.Number;
                des = spaceName + "-" + spaceNumber;
                box = elem.get_BoundingBox(null);
            }
            else if (elem.GetType() == typeof(FilledRegion))
            {
                // The label uses the Mark when it has visible text, so regionText Zone and mark A3
                // give Zone-A3. Otherwise the element id is put in parentheses after regionText.
                string mark = elem.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
                if (!string.IsNullOrWhiteSpace(mark))
                    des = regionText + "-" + mark;
                else
                    des = regionText + "(" + elem.Id + ")";

                // get_BoundingBox(null) asks for the model box. When it is null, the box is
                // rebuilt from every curve of every boundary loop of the region.
                box = elem.get_BoundingBox(null);
                if (box == null)
                {
                    IList<CurveLoop> boundaries = (elem as FilledRegion).GetBoundaries();
                    List<Curve> curves = new List<Curve>();
                    foreach (CurveLoop loop in boundaries)
                    {
                        foreach (Curve curve in loop)
                        {
                            curves.Add(curve);
                        }
                    }
                    box = RevitCommon.CalculateBoundingBoxForCurves(curves);
                }
            }
            else if (elem.GetType() == typeof(Floor))
            {
                // Floor boxes are flattened onto the top face. A floor spanning Z 10 to 11 becomes
                // a slab from Z 11 to 11.01, so only its upper surface counts as the region.
                des = floorText + "(" + elem.Id + ")";
                box = elem.get_BoundingBox(null);
                box.Min = new XYZ(box.Min.X, box.Min.Y, box.Max.Z);
                box.Max = new XYZ(box.Max.X, box.Max.Y, box.Max.Z + 0.01);
            }
            else
            {
                return false;
            }

            if (box == null)
                return false;

            // For host elements the untransformed corners are the answer. For a linked element,
            // GetBoundingBoxCoor recomputes boxMin and boxMax from the box and the link transform.
            boxMin = box.Min;
            boxMax = box.Max;
            if (!transform.IsIdentity)
                RevitCommon.GetBoundingBoxCoor(box, transform, ref boxMin, ref boxMax);
            return true;
        }

        /// <summary>
        /// Lighter sibling of GetRegionElementPPs that works for any element. It uses the same
        /// host/link resolution and id lookup, but computes no box and applies no type restriction.
        /// The label is "Category: Name", or just the name for an element without a category.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool GetCheckElementPPs(
            Document doc,
            string linkId,
            string objectId,
            ref string linkDocName,
            ref ElementId rvtId,
            ref string des)
        {
            if (doc == null)
                return false;

            Document linkDoc = doc;
            linkDocName = RevitCommon.CurrentProjectId;
            // Same rule as in GetRegionElementPPs: a key that is neither the host key nor a link
            // instance leaves the host as the search document.
            if (linkId != RevitCommon.CurrentProjectId)
            {
                RevitLinkInstance rli = doc.GetElement(linkId) as RevitLinkInstance;
                if (rli != null)
                {
                    linkDoc = rli.GetLinkDocument();
                    linkDocName = linkDoc.Title;
                }
            }
            if (linkDoc == null)
                return false;

            Element elem = linkDoc.GetElement(BelviLixClashDetection.ClearanceVirtualInterface.ToRealObjectId(objectId));
            if (elem == null)
                return false;
            rvtId = elem.Id;
            if (elem.Category != null)
                des = elem.Category.Name + ": " + elem.Name;
            else
                des = elem.Name;
            return true;
        }

        /// <summary>
        /// Opens or creates the named section view around boundingBox, then replaces this
        /// document's overlays: a thin plane at expectHeight above the box bottom, and the solids
        /// of the listed objects. A null expectPlaneColor or objectColor removes that overlay
        /// without drawing a new one. colorObjects maps a document key to object ids inside that
        /// document. Returns false only when no view can be obtained.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool DrawClearanceSectionView(
            UIDocument _uidoc,
            string viewName, 
            BoundingBoxXYZ boundingBox,
            double expectHeight,
            ColorWithTransparency expectPlaneColor,
            Dictionary<string, List<string>> colorObjects,
            ColorWithTransparency objectColor)
        {
            // The view comes first; if it cannot be found or made, no overlay is touched.
            View3D view3D = Create3DSectionBoxInTrans(_uidoc, viewName, boundingBox);
            if (view3D == null)
                return false;

            Document doc = _uidoc.Document;
            // The hash code is the key into the two static server maps shared with
            // ClearDrawingInSectionView.
            int id = doc.GetHashCode();
            // The previous plane server for this document is unregistered before any new one is
            // added, so repeated calls replace the plane instead of stacking planes.
            if (ExpectHeightServerIds.ContainsKey(id))
            {
                DirectContext3DServerUtils.UnregisterDirectContext3DServer(ExpectHeightServerIds[id], true);
                ExpectHeightServerIds.Remove(id);
            }

            if (expectPlaneColor != null)
            {
                // The plane corners sit at the box bottom plus expectHeight over the full XY
                // footprint. For example, Min Z 3 and expectHeight 2.2 put the plane at Z 5.2,
                // extruded upward by 0.01 to 5.21 so there is a solid to draw.
                XYZ min = boundingBox.Min;
                XYZ max = boundingBox.Max;
                XYZ corner1 = new XYZ(min.X, min.Y, min.Z + expectHeight);
                XYZ corner2 = new XYZ(max.X, min.Y, min.Z + expectHeight);
                XYZ corner3 = new XYZ(max.X, max.Y, min.Z + expectHeight);
                XYZ corner4 = new XYZ(min.X, max.Y, min.Z + expectHeight);
                CurveLoop planeLoop = new CurveLoop();
                planeLoop.Append(Line.CreateBound(corner1, corner2));
                planeLoop.Append(Line.CreateBound(corner2, corner3));
                planeLoop.Append(Line.CreateBound(corner3, corner4));
                planeLoop.Append(Line.CreateBound(corner4, corner1));
                List<CurveLoop> planeLoops = new List<CurveLoop>();
                planeLoops.Add(planeLoop);
                Solid planeSolid = GeometryCreationUtilities.CreateExtrusionGeometry(planeLoops, XYZ.BasisZ, 0.01);

                // The server is tied to view3D. Its id is stored before drawing so that a later
                // call, or ClearDrawingInSectionView, can remove it.
                RevitDirectContext3DRenderingServer planeServer = DirectContext3DServerUtils.AddDirectContext3DServer(_uidoc, view3D);
                planeServer.SetFaceRenderingOption(false);
                ExpectHeightServerIds[id] = planeServer.GetServerId();
                planeServer.DrawSolid(planeSolid, expectPlaneColor);
            }

            // The old element overlay is removed even when no new solids follow, so an empty or
            // null colorObjects clears it.
            if (ElementServerIds.ContainsKey(id))
            {
                DirectContext3DServerUtils.UnregisterDirectContext3DServer(ElementServerIds[id], true);
                ElementServerIds.Remove(id);
            }

            if (objectColor != null)
            {
                List<Solid> solids = new List<Solid>();
                if (colorObjects != null && colorObjects.Count > 0)
                {
                    List<Mesh> meshes = new List<Mesh>();
                    foreach (KeyValuePair<string, List<string>> linkObjects in colorObjects)
                    {
                        // Each key is resolved like linkId in GetRegionElementPPs. Keys that match
                        // no link instance fall back to the host, and unloaded links are skipped.
                        Document linkDoc = _uidoc.Document;
                        Transform transform = Transform.Identity;
                        if (linkObjects.Key != RevitCommon.CurrentProjectId)
                        {
                            RevitLinkInstance rli = doc.GetElement(linkObjects.Key) as RevitLinkInstance;
                            if (rli != null)
                            {
                                linkDoc = rli.GetLinkDocument();
                                transform = rli.GetTransform();
                            }
                        }
                        if (linkDoc == null)
                            continue;

                        foreach (string objectId in linkObjects.Value)
                        {
                            List<Solid> elemSolids = new List<Solid>();
                            // GetElementGeometrysByRevit fills elemSolids, and the shared meshes
                            // list, for one element. Solids from a link are moved into host
                            // coordinates with the instance transform, so host and linked geometry
                            // line up in the view.
                            RevitCommon.GetElementGeometrysByRevit(linkDoc.GetElement(BelviLixClashDetection.ClearanceVirtualInterface.ToRealObjectId(objectId)), elemSolids, meshes);
                            foreach (Solid solid in elemSolids)
                            {
                                Solid placedSolid = solid;
                                if (!transform.IsIdentity)
                                    placedSolid = SolidUtils.CreateTransformed(solid, transform);
                                solids.Add(placedSolid);
                            }
                        }
                    }
                }

                // A drawing server is registered only when at least one solid was gathered.
                if (solids.Count > 0)
                {
                    RevitDirectContext3DRenderingServer elementServer = DirectContext3DServerUtils.AddDirectContext3DServer(_uidoc, view3D);
                    elementServer.SetFaceRenderingOption(false);
                    ElementServerIds[id] = elementServer.GetServerId();
                    elementServer.DrawSolids(solids, objectColor);
                }
            }
            return true;
        }

        /// <summary>
        /// Maps a document hash to the id of the DirectContext3D server drawing the height plane;
        /// there is at most one entry per document.
        /// </summary>
        private static Dictionary<int, Guid> ExpectHeightServerIds = new Dictionary<int, Guid>();
        /// <summary>
        /// Maps a document hash to the id of the server drawing the element solids, managed the
        /// same way as the plane map.
        /// </summary>
        private static Dictionary<int, Guid> ElementServerIds = new Dictionary<int, Guid>();

        /// <summary>
        /// Finds a 3D view named viewName or, failing that, duplicates the first 3D view that
        /// allows duplication and sets it up. It then sets the view's section box from boundingBox,
        /// commits, activates the view and zooms to the box. All model edits run in one
        /// transaction, which is rolled back and the exception rethrown on error. Returns null when
        /// _uidoc or boundingBox is null, or when no view could be found or made.
        /// </summary>
        public static View3D Create3DSectionBoxInTrans(UIDocument _uidoc, string viewName, BoundingBoxXYZ boundingBox)
        {
            if (_uidoc != null && boundingBox != null)
            {
                Document doc = _uidoc.Document;
                Transaction transaction = new Transaction(doc);
                transaction.Start("Create 3D Section Box");

                View3D view3D = null;

                try
                {
                    // The name match takes the first 3D view with exactly that name. An existing
                    // view keeps its own settings and only gets a new section box.
                    ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(View3D));
                    IList<Element> view3ds = (new FilteredElementCollector(doc)).WherePasses(elementClassFilter).ToElements();
                    foreach(Element view in view3ds)
                    { 
                        if (viewName == view.Name)
                        { 
                            view3D = view as View3D;
                            break;
                        }
                    }
                    if (view3D == null)
                    { 
                        View3D dupView = null;
                        foreach(Element view in view3ds)
                        {
                            dupView = view as View3D;
                            // If no 3D view can be duplicated the loop ends with no view to
                            // duplicate, and no new view is made.
                            if (dupView != null && dupView.CanViewBeDuplicated(ViewDuplicateOption.Duplicate))
                                break;
                            dupView = null;
                        }
                        ElementId dupViewId = null;
                        if (dupView != null)
                            dupViewId = dupView.Duplicate(ViewDuplicateOption.Duplicate);
                        Element newView = null;
                        if (dupViewId != null)
                            newView = doc.GetElement(dupViewId);

                        // The set-up below runs only on a freshly duplicated view. Naming it
                        // viewName lets the lookup above find it next time, and detaching the
                        // template lets the per-view settings below take effect.
                        if (newView != null)
                        {
                            view3D = newView as View3D;
                            view3D.Name = viewName;
                            view3D.ViewTemplateId = ElementId.InvalidElementId;  

                            try
                            {
                                // Each view filter is removed. A failure here is swallowed so that
                                // the rest of the set-up still runs.
                                foreach(ElementId filterId in view3D.GetFilters())
                                {
                                    view3D.RemoveFilter(filterId); 
                                }
                            }
                            catch (Exception ex)
                            { 
                            
                            }

                            // A category is made visible only when the view allows visibility
                            // control and the category is in the clearance category list or is the
                            // section box category. Other categories keep whatever the duplicated
                            // view had.
                            IList<BuiltInCategory> builtinCategories = CategoryManager_Clearance.GetAllAvailableCategorys();

                            foreach (Category cate in doc.Settings.Categories)
                            {
                                if (cate.get_AllowsVisibilityControl(view3D))
                                {
                                    if (builtinCategories.Contains((BuiltInCategory)Welvidor.RevitAPI.Element.ElemId.GetCategoryValue(cate.Id)))
                                    {
                                        cate.set_Visible(view3D, true);
                                    }
                                    if ((BuiltInCategory)Welvidor.RevitAPI.Element.ElemId.GetCategoryValue(cate.Id) == BuiltInCategory.OST_SectionBox)
                                    {
                                        cate.set_Visible(view3D, true);
                                    }
                                }
                            }

                            try
                            { 
                                // Fine detail and wireframe are tried together. If the first
                                // setter throws, wireframe is not applied, and set-up continues
                                // either way.
                                view3D.DetailLevel = ViewDetailLevel.Fine;
                                view3D.DisplayStyle = DisplayStyle.Wireframe;
                            }
                            catch (Exception ex) { }
                            
                            try
                            {
                                // The display model gets 55 percent transparency, no silhouettes
                                // and no hidden lines. Silhouette edges use the Lines subcategory
                                // named <Hidden> when that subcategory exists. Any exception
                                // leaves the view's display model unchanged.
                                ViewDisplayModel displayModel = view3D.GetViewDisplayModel();
                                displayModel.Transparency = 55;
                                displayModel.EnableSilhouettes = false;
                                displayModel.ShowHiddenLines = ShowHiddenLinesValues.None;
                                CategoryNameMap subCategories = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines).SubCategories;
                                string hiddenSubCategoryName = "<Hidden>";
                                if (subCategories.Contains(hiddenSubCategoryName))
                                {
                                    Category hiddenSubCategory = subCategories.get_Item(hiddenSubCategoryName);
                                    displayModel.SilhouetteEdgesGStyleId = hiddenSubCategory.GetGraphicsStyle(GraphicsStyleType.Projection).Id;
                                }
                                view3D.SetViewDisplayModel(displayModel);
                            }
                            catch (Exception exp)
                            {
                                string message = exp.Message;
                            }
                        }
                    }

                    if (view3D != null)
                    {
                        // The section box copies the top corner but lowers the bottom by 1; for
                        // example, Min Z 0 becomes -1, so geometry lying at the box floor stays
                        // inside the cut.
                        BoundingBoxXYZ boxXYZ = new BoundingBoxXYZ();
                        boxXYZ.Max = boundingBox.Max;
                        boxXYZ.Min = new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z - 1);
                        view3D.SetSectionBox(boxXYZ);
                    }
                }
                catch (Exception ex)
                {
                    // On failure nothing made in the transaction survives, and the exception is
                    // rethrown to the caller.
                    if (transaction != null)
                        transaction.RollBack();
                    throw ex;
                }

                if (transaction != null)
                    transaction.Commit();

                if (view3D != null)
                { 
                    // Activation and zoom happen after the commit. The zoom targets the original
                    // boundingBox, not the lowered section box, in the UI window showing the view.
                    _uidoc.ActiveView = view3D;

                    IList<UIView> openViews = _uidoc.GetOpenUIViews();
                    foreach (UIView u in openViews)
                    { 
                        if (u.ViewId.Equals(view3D.Id))
                        {
                            u.ZoomAndCenterRectangle(boundingBox.Min, boundingBox.Max);
                            break;
                        }
                    }
                
                }


                return view3D;
            }
            return null;
        }

        /// <summary>
        /// Removes both overlays registered for this document and drops their map entries. A null
        /// document, or a document with no entries, makes this a no-op.
        /// </summary>
        public static void ClearDrawingInSectionView(UIDocument _uidoc)
        { 
            if (_uidoc != null)
            {
                int id = _uidoc.Document.GetHashCode();
                if (ExpectHeightServerIds.ContainsKey(id))
                {
                    DirectContext3DServerUtils.UnregisterDirectContext3DServer(ExpectHeightServerIds[id], true);
                    ExpectHeightServerIds.Remove(id);
                }
                if (ElementServerIds.ContainsKey(id))
                {
                    DirectContext3DServerUtils.UnregisterDirectContext3DServer(ElementServerIds[id], true);
                    ElementServerIds.Remove(id);
                }
            }
        }

        /// <summary>
        /// Clears the current selection by setting it to an empty id list; a null uiDoc does
        /// nothing.
        /// </summary>
        public static void UnhighlightObjects(UIDocument uiDoc)
        {
            if (uiDoc != null)
            {
                Document doc = uiDoc.Document;
                Selection welvidorSelection = uiDoc.Selection;
                List<ElementId> ids = new List<ElementId>();
                welvidorSelection.SetElementIds(ids);
            }
        }

        /// <summary>
        /// Runs an interactive multi-pick of rooms, spaces and/or filled regions in the host and
        /// loaded links, with a mouse hook active during the pick. Picked elements are grouped by
        /// document key (CurrentProjectId or link instance UniqueId) into sets of element
        /// UniqueIds, so duplicate picks collapse. Returns true when at least one element was
        /// gathered. The hook is stopped whether the pick ends normally or throws.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool SelectRegionObjects(UIDocument _uidoc, bool isRoomChecked, bool isSpaceChecked, bool isRegionChecked, string message, ref Dictionary<string, HashSet<string>> dicLinkIdToElementIds)
        {
            string docPath = null;
            Element elem = null;
            if (_uidoc != null)
            {
                // The hook's mouse events go to the SHPickObjects handlers, and the hook is
                // started before PickObjects so that it receives the pick's mouse input.
                SHThreadHook threadHook = new SHThreadHook();
                threadHook.OnMouseDown += new MouseEventHandler(SHPickObjects.PickMouseDownEventHandler);
                threadHook.OnMouseUp += new MouseEventHandler(SHPickObjects.PickMouseUpEventHandler);
                threadHook.OnMouseMove += new MouseEventHandler(SHPickObjects.PickMouseMoveEventHandler);
                threadHook.Start();
                
                Document doc = _uidoc.Document;
                Selection sel = _uidoc.Selection;

                RevitLinkInstance rli = null;
                Document document = null;

                try
                {
                    // One filter serves host elements and the other serves linked ones; both are
                    // built from the same three check flags.
                    ClearanceElementsFilter cefilter = new ClearanceElementsFilter(doc, isRoomChecked, isSpaceChecked, isRegionChecked);
                    LinkedClearanceElementsFilter lcefilter = new LinkedClearanceElementsFilter(doc, isRoomChecked, isSpaceChecked, isRegionChecked);
                    IList<Reference> references = SHPickObjects.PickObjects(_uidoc, message, cefilter, lcefilter, null);
                    // The dictionary is replaced only after PickObjects returns, so a pick that
                    // throws leaves the caller's dictionary as it was.
                    dicLinkIdToElementIds = new Dictionary<string, HashSet<string>>();
                    foreach (Reference rf in references)
                    {
                        docPath = RevitCommon.CurrentProjectId;
                        elem = null;
                        //是链接文件中的模型物体
                        if (Welvidor.RevitAPI.Element.ElemId.GetValue(rf.LinkedElementId) > 0)
                        {
                            // For a linked pick, the reference's ElementId is the link instance
                            // and LinkedElementId is the element inside it. The key then becomes
                            // the instance UniqueId.
                            rli = (RevitLinkInstance)doc.GetElement(rf.ElementId);
                            if (rli != null)
                            {
                                document = rli.GetLinkDocument();
                                if (document != null)
                                {
                                    elem = document.GetElement(rf.LinkedElementId);

                                    docPath = rli.UniqueId;
                                }
                            }
                        }
                        else
                        {
                            elem = doc.GetElement(rf.ElementId);
                        }


                        // References that resolve to no element, such as one inside an unloaded
                        // link, are dropped.
                        if (elem == null)
                            continue;

                        if (!dicLinkIdToElementIds.ContainsKey(docPath))
                            dicLinkIdToElementIds.Add(docPath, new HashSet<string>());

                        dicLinkIdToElementIds[docPath].Add(elem.UniqueId);
                    }
                }
                catch (Exception ex)
                {
                    // The hook is stopped before rethrowing, so no mouse hook outlives the call.
                    threadHook.Stop();
                    throw ex;
                }
                threadHook.Stop();
                
                if (dicLinkIdToElementIds != null && dicLinkIdToElementIds.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Collects, without user input, the rooms, spaces and (host only) filled regions shown in
        /// the active view, keyed the same way as SelectRegionObjects. Categories hidden in the
        /// view are left out, and rooms or spaces that IsRoomSpaceDeleted reports are skipped.
        /// Returns true when the dictionary has at least one key.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)] 
        public static bool SelectRegionObjectsInCurrentView(UIDocument _uidoc, bool isRoomChecked, bool isSpaceChecked, bool isRegionChecked, ref Dictionary<string, HashSet<string>> dicLinkIdToElementIds)
        {
            string docPath = null;
            Document doc = null;
            FilteredElementCollector collector = null;
            IList<Element> elements = null;
            IList<ElementFilter> filters = null;
            RevitLinkInstance rli = null;
            List<BuiltInCategory> categories = null;
            if (_uidoc != null)
            {
                try
                {
                    View currentView = _uidoc.Document.ActiveView;
                    
                    List<Element> elems = new List<Element>();
                    // The list holds a single null entry, so the loop runs once, for the host. The
                    // non-null branch treats an entry as a link instance and skips it when it is
                    // hidden in the view.
                    elems.Insert(0, null);
                    dicLinkIdToElementIds = new Dictionary<string, HashSet<string>>();
                    foreach (Element elem in elems)
                    {
                        docPath = RevitCommon.CurrentProjectId;
                        doc = _uidoc.Document;
                        if (elem != null)
                        {
                            rli = elem as RevitLinkInstance;
                            docPath = rli.UniqueId;
                            doc = rli.GetLinkDocument();

                            if (elem.IsHidden(currentView))
                                continue;
                        }
                        if (doc == null)
                            continue;

                        categories = new List<BuiltInCategory>();
                        if (isRoomChecked)
                            categories.Add(BuiltInCategory.OST_Rooms);
                        if (isSpaceChecked)
                            categories.Add(BuiltInCategory.OST_MEPSpaces);
                        // The detail component category, where filled regions live, is collected
                        // only when processing the host.
                        if(elem == null && isRegionChecked)
                            categories.Add(BuiltInCategory.OST_DetailComponents);

                        filters = new List<ElementFilter>();

                        foreach (BuiltInCategory bc in categories)
                        {
                            // A category is added to the filter only if it is not hidden in the
                            // active view. If every checked category is hidden, the document is
                            // skipped.
                            bool tmp = currentView.GetCategoryHidden(new ElementId(bc));
                            ElementCategoryFilter f = new ElementCategoryFilter(bc);
                            if (!tmp)
                                filters.Add(f);
                        }

                        if (filters.Count == 0)
                            continue;

                        // The OR of visible categories is combined with AND against
                        // CreateClearanceElementsFilter, which is built from all checked
                        // categories, so an element must satisfy both.
                        ElementFilter tmpFilter = RevitCommon.CreateClearanceElementsFilter(doc, categories);
                        
                        collector = null;
                        if (elem == null)
                        {
                            // The host search is limited to elements visible in the document's
                            // active view. The link branch searches the whole link document.
                            FilteredElementCollector linkCollector = new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType();
                            LogicalOrFilter linkFilter = new LogicalOrFilter(filters);
                            LogicalAndFilter linkAndFilter = new LogicalAndFilter(linkFilter, tmpFilter);
                            collector = linkCollector.WherePasses(linkAndFilter);
                        }
                        else
                        {
                            FilteredElementCollector linkCollector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
                            LogicalOrFilter linkFilter = new LogicalOrFilter(filters);
                            LogicalAndFilter linkAndFilter = new LogicalAndFilter(linkFilter, tmpFilter);
                            collector = linkCollector.WherePasses(linkAndFilter);
                        }
                        
                        if (collector != null && collector.GetElementCount() != 0)
                        {
                            elements = collector.ToElements();
                            if (elements != null && elements.Count != 0)
                            {
                                // The key is added before the deleted-room test. A document whose
                                // found elements are all skipped therefore still yields an empty
                                // set, and the method returns true.
                                if (!dicLinkIdToElementIds.ContainsKey(docPath))
                                    dicLinkIdToElementIds.Add(docPath, new HashSet<string>());
                                foreach (Element element in elements)
                                {
                                    if (RevitCommon.IsRoomSpaceDeleted(element as SpatialElement))
                                        continue;
                                    dicLinkIdToElementIds[docPath].Add(element.UniqueId);
                                }
                            }
                        }
                        
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                if (dicLinkIdToElementIds != null && dicLinkIdToElementIds.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the host elements whose integer ids are in objects, replacing the current
        /// selection. Ids that match no element are ignored. If none match, the selection is left
        /// alone and false is returned.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool highlightObjects(UIDocument _uidoc, HashSet<int> objects)
        {
            Document Doc = _uidoc.Document;
            Selection sel = _uidoc.Selection;
            List<ElementId> elemIds = new List<ElementId>();

            foreach (int id in objects)
            {
                ElementId elemId = Welvidor.RevitAPI.Element.ElemId.Create(id);
                Element elem = Doc.GetElement(elemId);
                if (elem != null)
                    elemIds.Add(elem.Id);
            }

            if (elemIds.Count > 0)
            {
                sel.SetElementIds(elemIds);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Zooms the active view's window to elemId and makes it the only selected element. A null
        /// id returns false with nothing changed.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool highlightObject(UIDocument _uidoc, ElementId elemId)
        {
            Selection sel = _uidoc.Selection;
            if (elemId != null)
            {
                View activeView = _uidoc.Document.ActiveView;
                IList<UIView> openViews = _uidoc.GetOpenUIViews();
                UIView activeUIView = null;
                // The UIView for the active view is looked up among the open windows, because the
                // zoom call takes a UIView rather than a View.
                foreach (UIView u in openViews)
                {
                    if (u.ViewId.Equals(activeView.Id))
                    {
                        activeUIView = u;
                        break;
                    }
                }
                ViewZoomUtils.ZoomToElement(_uidoc.Document, activeUIView, elemId);
                List<ElementId> elemIds = new List<ElementId>();
                elemIds.Add(elemId);
                sel.SetElementIds(elemIds);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps full file path to file name for the host and for each loaded link that has a saved
        /// path. A link path already in the map is not added again, so several instances of one
        /// file give a single entry. A Revit cancel returns what was gathered so far; other
        /// exceptions are rethrown.
        /// </summary>
        public static Dictionary<string, string> GetProjectNames(UIDocument _uidoc)
        {
            Document doc = _uidoc.Document;
            Document doc2;
            Dictionary<string, string> projectNames = new Dictionary<string, string>();

            try
            {
                string name = "";
                // The name is the text after the last backslash; for example, a path ending in
                // Models\A.rvt yields A.rvt. An unsaved host uses its title instead.
                if (string.IsNullOrEmpty(doc.PathName))
                    name = doc.Title;
                else
                    name = doc.PathName.Substring(doc.PathName.LastIndexOf("\\") + 1);
                projectNames.Add(doc.PathName, name);
            
                ElementClassFilter linkedClassFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                FilteredElementCollector linkedCollector = new FilteredElementCollector(doc);
                linkedCollector = linkedCollector.WherePasses(linkedClassFilter);
                foreach (Element linkElem in linkedCollector)
                {
                    doc2 = ((RevitLinkInstance)linkElem).GetLinkDocument();
                    if (doc2 != null && !string.IsNullOrEmpty(doc2.PathName) && !projectNames.ContainsKey(doc2.PathName))
                    {
                        string name2 = doc2.PathName.Substring(doc2.PathName.LastIndexOf("\\") + 1);
                        projectNames.Add(doc2.PathName, name2);
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e) 
            {
                return projectNames;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return projectNames;
        }

        /// <summary>
        /// Works like GetProjectNames, but is keyed by the document keys the other methods use:
        /// CurrentProjectId for the host and the link instance UniqueId for each loaded link with a
        /// saved path. File names are derived the same way.
        /// </summary>
        public static Dictionary<string, string> GetProjectGUIDToNames(UIDocument _uidoc)
        {
            Document doc = _uidoc.Document;
            Document doc2 = null; 
            FilteredElementCollector collector = null;
            IEnumerator<Element> enumerator = null;
            RevitLinkInstance rli = null;
            string name = null;
            string uuid = null;
            ElementClassFilter linkedClassFilter = null;

            Dictionary<string, string> projectNames = new Dictionary<string, string>();
            try
            {
                name = "";
                if (string.IsNullOrEmpty(doc.PathName))
                    name = doc.Title;
                else
                    name = doc.PathName.Substring(doc.PathName.LastIndexOf("\\") + 1);
                projectNames.Add(RevitCommon.CurrentProjectId, name);
            
                linkedClassFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                collector = new FilteredElementCollector(doc);
                collector = collector.WherePasses(linkedClassFilter);
                enumerator = collector.GetEnumerator();
                while (enumerator.MoveNext())
                { 
                    rli = (RevitLinkInstance)enumerator.Current;
                    doc2 = rli.GetLinkDocument();
                    if (doc2 != null && !string.IsNullOrEmpty(doc2.PathName) && !projectNames.ContainsKey(doc2.PathName))
                    {
                        name = doc2.PathName.Substring(doc2.PathName.LastIndexOf("\\") + 1);
                        uuid = rli.UniqueId;
                        projectNames.Add(uuid, name);
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e) 
            {
                return projectNames;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return projectNames;
        }

        /// <summary>
        /// Builds, for the host and each loaded link, a per-discipline list of tree nodes
        /// describing element types in the clearance categories plus DirectShape elements. Returns
        /// null when no document has any such element. A document that has them gets an entry for
        /// every discipline, possibly an empty one.
        /// </summary>
        public static Dictionary<string, Dictionary<ClashDiscipline, List<TreeElement>>> GetCategoryAndFamilyData(UIDocument _uidoc)
        {
            if (_uidoc == null)
            {
                return null;
            }
            Dictionary<string, Dictionary<ClashDiscipline, List<TreeElement>>> result = null;

            string docPath = null;
            Document doc = null;
            RevitLinkInstance rli = null;
            FilteredElementCollector collector = null;
            FilteredElementCollector collector2 = null;
            LogicalOrFilter catefilter = null;
            FilteredElementCollector classcollector = null;
            IList<Element> elements = null;
            List<Element> list = null;
            BuiltInCategory bcategory;
            Category category = null;
            OptionValue categoryOptionValue = null;
            OptionValue familyOptionValue = null;
            FamilySymbol fs = null;
            bool isSupportType = false;

            TreeElement node = null;
            

            try
            {
                // These six disciplines drive both the category sets looked up below and the keys
                // of each document's inner map.
                HashSet<ClashDiscipline> clashDisciplines = new HashSet<ClashDiscipline>();
                clashDisciplines.Add(ClashDiscipline.Architectural);
                clashDisciplines.Add(ClashDiscipline.Structural);
                clashDisciplines.Add(ClashDiscipline.Ventilation);
                clashDisciplines.Add(ClashDiscipline.Piping);
                clashDisciplines.Add(ClashDiscipline.Electrical);
                clashDisciplines.Add(ClashDiscipline.Other);

                HashSet<BuiltInCategory> bcategorys = null;
                Dictionary<ClashDiscipline, HashSet<BuiltInCategory>> BCCHash = new Dictionary<ClashDiscipline, HashSet<BuiltInCategory>>();
                foreach (ClashDiscipline d in clashDisciplines)
                {
                    RevitCategory_Clearance.GetCategorysSetByDiscipline(d, ref bcategorys);
                    BCCHash.Add(d, bcategorys);
                }

                ElementClassFilter linkedClassFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                IList<Element> linkedElems = (new FilteredElementCollector(_uidoc.Document)).WherePasses(linkedClassFilter).ToElements();
                // A leading null stands for the host document, so one loop handles the host and
                // every link.
                linkedElems.Insert(0, null);

                IList<ElementFilter> filters = new List<ElementFilter>();
                foreach (BuiltInCategory bc in CategoryManager_Clearance.GetAllAvailableCategorys())
                {
                    filters.Add(new ElementCategoryFilter(bc));
                }

                foreach (Element elem in linkedElems)
                {
                    docPath = RevitCommon.CurrentProjectId;
                    doc = _uidoc.Document;
                    if (elem != null)
                    {
                        rli = elem as RevitLinkInstance;
                        docPath = rli.UniqueId;
                        doc = rli.GetLinkDocument();
                    }
                    if (doc == null)
                        continue;

                    // Only element types pass the category filter; DirectShape elements are
                    // collected separately, without that restriction.
                    collector = new FilteredElementCollector(doc).WhereElementIsElementType();
                    catefilter = new LogicalOrFilter(filters);
                    //Category
                    collector2 = collector.WherePasses(catefilter);

                    classcollector = new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(DirectShape)));

                    if (classcollector.GetElementCount() + collector2.GetElementCount() == 0)
                        continue;

                    elements = collector2.ToElements();
                    list = new List<Element>(elements);
                    list.AddRange(classcollector.ToElements());

                    if (list == null || list.Count == 0)
                        continue;

                    if (result == null)
                        result = new Dictionary<string, Dictionary<ClashDiscipline, List<TreeElement>>>();
                    if (!result.ContainsKey(docPath))
                        result.Add(docPath, new Dictionary<ClashDiscipline, List<TreeElement>>());

                    foreach (var item in BCCHash)
                    {
                        if (!result[docPath].ContainsKey(item.Key))
                            result[docPath].Add(item.Key, new List<TreeElement>());
                    }

                    foreach (Element elem2 in list)
                    {
                        category = null;
                        // An element is dropped if any of the category, category option or family
                        // option lookups fails.
                        if (!TreeOptionValue.GetCategoryId(elem2, ref category))
                            continue;
                        bcategory = (BuiltInCategory)Welvidor.RevitAPI.Element.ElemId.GetCategoryValue(category.Id);

                        categoryOptionValue = null;
                        if (!TreeOptionValue.GetCategoryOptionValue(elem2, ref categoryOptionValue))
                            continue;

                        familyOptionValue = null;
                        if (!TreeOptionValue.GetFamilyOptionValue(elem2, ref familyOptionValue, true))
                            continue;

                        isSupportType = false;
                        // The support flag is set only for family symbols in the mechanical
                        // equipment category, using the RevitCommon test on the symbol.
                        if (bcategory == BuiltInCategory.OST_MechanicalEquipment
                            && elem2.GetType() == typeof(FamilySymbol))
                        {
                            isSupportType = RevitCommon.IsBelviLixSH((FamilySymbol)elem2);

                        }
                        // Family symbols in the openings categories tested here are left out of
                        // the tree when RevitCommon identifies them as opening types.
                        if ((RevitCommon.IsMagiBuildersworkOpeningsCategroy(bcategory)) && elem2.GetType() == typeof(FamilySymbol))
                        {
                            fs = elem2 as FamilySymbol;

                            if (fs != null && RevitCommon.IsMagiBuildersworkOpeningsType(fs))
                                continue;

                        }

                        node = new TreeElement();
                        node.m_optionValueList.Add(TreeOption.Category, categoryOptionValue);
                        node.m_optionValueList.Add( TreeOption.Family, familyOptionValue);
                        node.m_isSupportHangerType = isSupportType;
                        // The same node object is added to every discipline whose category set
                        // contains its category, so one type can appear under several disciplines.
                        foreach (var item in BCCHash)
                        {
                            if (item.Value.Contains(bcategory))
                            {
                                if (!result[docPath].ContainsKey(item.Key))
                                    result[docPath].Add(item.Key, new List<TreeElement>());
                                result[docPath][item.Key].Add(node);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }

            return result;
        }

        /// <summary>
        /// Lists system types for the host and each loaded link: mechanical system types for
        /// Ventilation, piping system types for Piping. Any other discipline skips every document
        /// and yields an empty dictionary. A null _uidoc returns null.
        /// </summary>
        public static Dictionary<string, List<TreeElement>> GetMepSystems(UIDocument _uidoc, ClashDiscipline clashDiscipline)
        {
            if (_uidoc == null)
                return null;

            Dictionary<string, List<TreeElement>> result = new Dictionary<string, List<TreeElement>>();

            string docPath = null ;
            Document doc = null;
            RevitLinkInstance rli = null;
            FilteredElementCollector collector = null;
            IList<Element> elements = null;

            HashSet<string> repeatShowSystemName;
            IList<Element> linkedElems = new FilteredElementCollector(_uidoc.Document).WherePasses(new ElementClassFilter(typeof(RevitLinkInstance))).ToElements();
            linkedElems.Insert(0, null);
            foreach (Element elem in linkedElems)
            {
                // The duplicate check on the system option's m_value is reset for each document,
                // so the same system name can appear under several keys but only once within one.
                repeatShowSystemName = new HashSet<string>();
                docPath = RevitCommon.CurrentProjectId;
                doc = _uidoc.Document;
                if (elem != null)
                {
                    rli = elem as RevitLinkInstance;
                    docPath = rli.UniqueId;
                    doc = rli.GetLinkDocument();
                }
                if (doc == null)
                    continue;

                collector = new FilteredElementCollector(doc);
                if (clashDiscipline == ClashDiscipline.Ventilation)
                    collector.OfClass(typeof(MechanicalSystemType));
                else if (clashDiscipline == ClashDiscipline.Piping)
                    collector.OfClass(typeof(PipingSystemType));
                else
                    continue;

                if (collector.GetElementCount() == 0)
                    continue;

                elements = collector.ToElements();
                if (elements == null || elements.Count == 0)
                    continue;

                result.Add(docPath, new List<TreeElement>());
                foreach (Element elem2 in elements)
                {
                    OptionValue systemOptionValue = null;
                    if (!TreeOptionValue.GetSystemOptionValue(elem2, ref systemOptionValue))
                        continue;
                    if (repeatShowSystemName.Contains( systemOptionValue.m_value ))
                        continue;

                    repeatShowSystemName.Add(systemOptionValue.m_value);
                    TreeElement node = new TreeElement();
                    node.m_optionValueList.Add(TreeOption.System, systemOptionValue);
                    result[docPath].Add(node);
                }
            }

            return result;
        }


        /// <summary>
        /// Lets the user pick two corners of a rubber-band rectangle on the active view's plane,
        /// defined by the view direction as normal and the view origin. Returns false when the pick
        /// throws System.OperationCanceledException; other exceptions reach the caller.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool GetRectangleByPick(UIDocument _uidoc, string propmtPt1, string propmtPt2, ref XYZ firstPt, ref XYZ secondPt)
        {
            View current_view = _uidoc.ActiveView;
            Plane view_plane = Plane.CreateByNormalAndOrigin(current_view.ViewDirection, current_view.Origin);
            try
            {
                MagiRubberRectangle.PickRectangle(_uidoc, propmtPt1, propmtPt2, ref firstPt, ref secondPt, view_plane);
            }
            catch (System.OperationCanceledException e)
            {   
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true with a fixed box running from -1,000,000 to 1,000,000 on each axis.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool GetRectangleOfWholeView(UIDocument _uidoc, ref XYZ minPt, ref XYZ maxPt)
        {
            View current_view = _uidoc.ActiveView;
            minPt = new XYZ(-1000000, -1000000, -1000000);
            maxPt = new XYZ(1000000, 1000000, 1000000);
            return true;
        }

        /// <summary>
        /// Gives the same fixed box, and true, as GetRectangleOfWholeView.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        public static bool GetRectangleOfLast(UIDocument _uidoc, ref XYZ minPt, ref XYZ maxPt)
        {
            View current_view = _uidoc.ActiveView;
            minPt = new XYZ(-1000000, -1000000, -1000000);
            maxPt = new XYZ(1000000, 1000000, 1000000);
            return true;
        }
    }

}
