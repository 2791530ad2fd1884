/*
 * Drives a Spaces wizard step that lists the host model's MEP spaces as SpaceModel rows and writes
 * pending changes back to the Revit document. Users can rename, pin and delete rows, and can bring
 * in spaces from linked models. InitData builds two separate row sets: the visible ListSpaceInfos
 * and a baseline copy. UpdateBtnStatus compares the two to enable Apply and Cancel. Rows are only
 * flagged (IsDeleted, IsEnable, IsCurrent false for linked rows) until ApplyBtn_Click deletes,
 * creates, copies and updates elements in one transaction group and then reloads. Linked rows
 * enter through CopyFromLinkedModels, whose callbacks PreDealDatas and IsCheckRepeatScopeBoxesInfo
 * prepare the rows and merge them via UpdateSpaceInfos.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.Views;
using BelviLix.Plugins.Features1.UI.Views.Behavior;
using SelvaLin;
using NorroVan;
using NorroVan.Models;
using NorroVan.Utils;
using NorroVan.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using Space = Autodesk.Revit.DB.Mechanical.Space;

namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    [ProjectWizardVm(Name = "Spaces", Order = 6, StyleName = "SpacesStyle")]
    public class ProjectWizardSpacesVm : ProjectWizardBaseVm
    {
        /// <summary>
        /// Copy from link model.
        /// </summary>
        public RelayCommand OnCopyFromLinkedModelCommand
        {
            // A new RelayCommand is built on every read. The parameter is passed through
            // unchanged, and CopyFromLinkedModels reads it as the owning Window, so any other
            // value gives a null owner.
            get => new RelayCommand(param => CopyFromLinkedModels(param));
        }

        /// <summary>
        /// Refresh spaces.
        /// </summary>
        public RelayCommand OnReloadSpaceCommand
        {
            // Re-reads the host spaces and merges them into the list; the merge can prompt the
            // user when rows match existing ones.
            get => new RelayCommand(param => ReloadSpaces());
        }

        public List<ElementId> ListOfRemovedSpacesElementId { get; private set; } = new List<ElementId>();

        private UIDocument m_uiDoc;
        private Document m_doc;
        /// <summary>
        /// Baseline rows made at load or after Apply. The row commands never edit them;
        /// UpdateBtnStatus compares their count and UndoChanges rebuilds from their elements.
        /// </summary>
        private List<SpaceModel> m_initialSpaceInfos;
        private RelayCommand removeCmd;

        public RelayCommand RemoveCmd
        {
            get
            {
                // Built once and cached, so repeated binding reads return the same command
                // instance.
                if (removeCmd == null)
                {
                    removeCmd = new RelayCommand(param =>
                    {
                        // Only rows with IsEnable true are flagged. Apply writes Pinned as the
                        // inverse of IsEnable, so rows shown as pinned survive a remove. Nothing
                        // leaves the list here; ApplyBtn_Click deletes flagged host spaces and
                        // drops the rows.
                        foreach (var item in SelectedItems)
                        {
                            if (item is SpaceModel model && model.IsEnable)
                            {
                                model.IsDeleted = true;
                            }
                        }
                        // A deleted flag counts as a pending change, so the buttons are refreshed
                        // right away.
                        UpdateBtnStatus();
                    });
                }
                return removeCmd;
            }
        }

        private RelayCommand pinCommand;
        public RelayCommand PinCommand 
        {
            get
            {
                if (pinCommand == null)
                {
                    pinCommand = new RelayCommand(param => {
                        // param is the clicked row. The new value is the inverse of that row's
                        // IsEnable and is applied to every selected row, so a mixed selection ends
                        // up uniform. Example: clicking a row with IsEnable true sets every
                        // selected row to false, which Apply writes as Pinned = true. A param that
                        // is not a SpaceModel does nothing.
                        if (param is SpaceModel model)
                        {
                            bool isPin = !model.IsEnable;
                            foreach (var item in SelectedItems)
                            {
                                if (item is BaseData data) 
                                {
                                    data.IsEnable = isPin;
                                }    
                            }
                            UpdateBtnStatus();
                        }
                    });
                }
                return pinCommand;
            }
        }

        public ProjectWizardSpacesVm()
        {
            // Starts with an empty baseline; the visible list stays null until InitData, and
            // UpdateBtnStatus returns early while it is null.
            m_initialSpaceInfos = new List<SpaceModel>();
        }

        public override void UpdateBtnStatus()
        {
            if (m_listSpaceInfos == null) return;
            // Apply, Cancel and IsEdited all follow one flag: any row deleted or edited, any pin
            // state that differs from DefaultEnable, or any row not yet in the host (IsCurrent
            // false).
            bool enableBtn = false;
            //Apply or Cancel
            enableBtn = m_listSpaceInfos.ToList().Exists(x => x.IsDeleted || x.IsEdited 
            || (x.IsEnable != x.DefaultEnable) || !x.IsCurrent);

            // A differing row count also counts as a change. Example: 5 loaded spaces plus 2 added
            // from a link gives 7 against 5, so the buttons enable.
            enableBtn |= m_listSpaceInfos.Count != m_initialSpaceInfos.Count;

            IsApplyBtnEnable = enableBtn;
            IsCancelBtnEnable = enableBtn;
            IsEdited = enableBtn;
            // Rows added by other paths may arrive without delegates. If either delegate is
            // missing, both are wired together here, and then the ListSpaceInfos change makes the
            // grid refresh.
            this.m_listSpaceInfos.ForEach(t =>
            {
                if (t.CheckIsNameUniquePredicate == null || t.CheckUniqueNumberFunc == null)
                {
                    t.CheckIsNameUniquePredicate = CheckIsNameUnique;
                    t.CheckUniqueNumberFunc = CheckIsNumberUnique;
                }
            });
            OnPropertyChanged("ListSpaceInfos");
        }

        /// <summary>
        /// Called by a row when its name changes. It only refreshes the button state and returns
        /// true, so every name is accepted.
        /// </summary>
        private bool CheckIsNameUnique(BaseData data, string newName) 
        {
            UpdateBtnStatus();
            return true; 
        }

        /// <summary>
        /// Builds a fresh list on each read, so callers inside loops see current deleted flags but
        /// pay for a new list each time.
        /// </summary>
        private List<SpaceModel> DatasNoDeleted => m_listSpaceInfos.Where(t => !t.IsDeleted).ToList();

        /// <summary>
        /// Same as the name check: it refreshes the buttons on a number edit and accepts every
        /// value.
        /// </summary>
        private bool CheckIsNumberUnique(BaseData data, string newName) 
        {
            UpdateBtnStatus(); 
            return true;
        }

        /// <summary>
        /// Init all data.
        /// </summary>
        public override void InitData()
        {
            // Caches the UI document and document. SelectedItems, ReloadSpaces and the apply code
            // use these fields, so InitData must run before them.
            m_uiDoc = UIDoc;
            m_doc = m_uiDoc.Document;
            List<SpaceModel> spaceInfos = new List<SpaceModel>();
            m_initialSpaceInfos = new List<SpaceModel>();
            var currentSpaces = GetSpaces();
            foreach (var currElem in currentSpaces)
            {
                // Each space gets two separate SpaceModel objects. One is shown and edited; the
                // other is the untouched baseline for UndoChanges and the count check.
                spaceInfos.Add(CreateSpaceModel(currElem));
                m_initialSpaceInfos.Add(CreateSpaceModel(currElem));
            }
            // Sorts by level elevation, with rows that have no level first because null sorts
            // lowest, and then by number using NaturalStringOrderComparer.
            m_listSpaceInfos = new ObservableCollection<SpaceModel>(
                spaceInfos.OrderBy(t => t.SelectedLevel?.Elevation)
                .ThenBy(t => t.Number, new NaturalStringOrderComparer()).ToList());
            UpdateBtnStatus();
        }

        /// <summary>
        /// isCurrent true marks a row backed by a host element. Rows from links carry false until
        /// Apply turns them into host spaces.
        /// </summary>
        private SpaceModel CreateSpaceModel(Element elem, bool isCurrent = true)
        {
            return new SpaceModel(elem)
            {
                CheckIsNameUniquePredicate = CheckIsNameUnique,
                CheckUniqueNumberFunc = CheckIsNumberUnique,
                IsCurrent = isCurrent
            };
        }

        private IEnumerable<Space> GetSpaces()
        {
            return Doc.GetElements<Space>(BuiltInCategory.OST_MEPSpaces, false).ToList();
        }

        /// <summary>
        /// List item data.
        /// </summary>
        public ObservableCollection<SpaceModel> ListSpaceInfos 
        {
            get => m_listSpaceInfos;
            set
            {
                m_listSpaceInfos = value;
                OnPropertyChanged("ListSpaceInfos");
            }
        }

        private IList m_selectedItems = new ArrayList();
        public IList SelectedItems
        {
            get => m_selectedItems;
            set
            {
                m_selectedItems = value;

                // The Revit selection is first set to a list holding only InvalidElementId, and
                // then to the ids of the selected rows.
                m_uiDoc.Selection.SetElementIds(new List<ElementId> { ElementId.InvalidElementId });
                var ids = new List<ElementId>();
                foreach (var item in m_selectedItems)
                {
                    var element = item as SpaceModel;
                    // Each item is read as a SpaceModel. Rows whose element id is invalid are left
                    // out of the Revit selection but stay selected in the grid.
                    if (element.Element.Id == ElementId.InvalidElementId) continue;
                    ids.Add(element.Element.Id);
                }
                m_uiDoc.Selection.SetElementIds(ids);

                OnPropertyChanged("SelectedItems");
            }
        }

        private ObservableCollection<SpaceModel> m_listSpaceInfos;

        /// <summary>
        /// Wires both delegates unconditionally, unlike UpdateBtnStatus. It then appends rows in
        /// the given order without re-sorting or duplicate checks; callers filter duplicates first.
        /// </summary>
        private void AddSpaceInfos(List<SpaceModel> SpaceInfos)
        {
            SpaceInfos.ForEach(t =>
            {
                t.CheckIsNameUniquePredicate = CheckIsNameUnique;
                t.CheckUniqueNumberFunc = CheckIsNumberUnique;
                m_listSpaceInfos.Add(t);
            });
            UpdateBtnStatus();
        }

        /// <summary>
        /// Returns half the length of the cross product of two edges. Example: vertices (0,0,0),
        /// (2,0,0), (0,3,0) give edges (2,0,0) and (0,3,0), cross product (0,0,6), and area 3.
        /// </summary>
        public static double GetTriangleArea(MeshTriangle triangle)
        {
            XYZ pointA = triangle.get_Vertex(0);
            XYZ pointB = triangle.get_Vertex(1);
            XYZ pointC = triangle.get_Vertex(2);
            XYZ ab = pointB - pointA;
            XYZ ac = pointC - pointA;
            double area = 0.5 * ab.CrossProduct(ac).GetLength();
            return area;
        }

        /// <summary>
        /// Measures the downward-facing footprint. For a solid, it returns the area of the first
        /// face whose normal at UV(0,0) is -Z. For a top-level mesh with per-facet normals, it sums
        /// the areas of all -Z triangles in the accumulator. It returns 0 when there is no geometry
        /// or no matching face.
        /// </summary>
        private static double GetSpaceArea(Element element)
        {
            double volume = 0;
            Options option = new Options() { ComputeReferences = true };
            GeometryElement geometryElement = element.get_Geometry(option);
            if (geometryElement != null)
            {
                foreach (GeometryObject geometryObject in geometryElement)
                {
                    Solid solid = geometryObject as Solid;
                    Mesh mesh = geometryObject as Mesh;
                    GeometryInstance geometryInstance = geometryObject as GeometryInstance;
                    // For an instance, the last solid or mesh found in its symbol geometry
                    // replaces the locals taken from the top-level object.
                    if (geometryInstance != null)
                    {
                        Transform transform = geometryInstance.Transform;
                        foreach (var geoObj in geometryInstance.SymbolGeometry)
                        {
                            if ((geoObj as Solid) != null)
                            {
                                solid = geoObj as Solid;
                            }
                            else if ((geoObj as Mesh) != null)
                            {
                                mesh = geoObj as Mesh;
                            }
                        }
                    }

                    if (solid != null)
                    {
                        foreach (Face face in solid.Faces)
                        {
                            XYZ normal = face.ComputeNormal(new UV());
                            if (normal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                                return face.Area;
                        }
                    }
                    else if (geometryObject as Mesh != null)
                    {
                        // With OnEachFacet distribution, GetNormal(i) pairs with triangle i;
                        // meshes with other distributions add nothing.
                        if (mesh.DistributionOfNormals == DistributionOfNormals.OnEachFacet)
                        {
                            for (int i = 0; i < mesh.NumTriangles; i++)
                            {
                                var normal = mesh.GetNormal(i);
                                if (normal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                                {
                                    var triangle = mesh.get_Triangle(i);
                                    volume += GetTriangleArea(triangle);
                                }
                            }
                        }
                    }
                }
            }

            return volume;
        }

        /// <summary>
        /// Returns the first face of a top-level solid whose normal at UV(0,0) points straight
        /// down, or null; geometry inside instances is not searched.
        /// </summary>
        private static Face GetSpaceBottomFace(Element element)
        {
            Face bottomFace = null;
            Options option = new Options() { ComputeReferences = true };
            GeometryElement geometryElement = element.get_Geometry(option);
            if (geometryElement != null)
            {
                bool IsFind = false;
                foreach (GeometryObject geometryObject in geometryElement)
                {
                    Solid solid = geometryObject as Solid;
                    if (solid == null) continue;
                    foreach (Face face in solid.Faces)
                    {
                        XYZ normal = face.ComputeNormal(new UV());
                        if (normal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                            return face;
                    }
                }
            }
            return bottomFace;
        }

        /// <summary>
        /// Pre-processing hook handed to LinkInstanceFactory, and only IFC rows change. Each such
        /// row gets the link level nearest its bounding-box bottom, a limit offset equal to the box
        /// height, and a signed base offset from that level. It also gets a placement point in host
        /// coordinates and boundary curves moved by the link transform. Rows are changed in place,
        /// and the returned list is a shallow copy.
        /// </summary>
        private List<SpaceModel> PreDealDatas(List<SpaceModel> datas)
        {
            List<SpaceModel> results = new List<SpaceModel>(datas);
            foreach (var data in results.ToArray())
            {
                if (data.IsSpaceFromIfcModel())
                {
                    var transform = data.LinkInstance.GetTransform();
                    var levels = data.LinkInstance.GetLinkDocument().GetElements<Level>(BuiltInCategory.OST_Levels, false);
                    var bounding = data.Element.GetInstanceBoundingBox();
                    // Converts the box bottom from feet to millimetres (304.8 per foot) for
                    // comparison with GetLevelElevation, while the box height stays in feet.
                    // Example: a box from Z 10 to 20 gives height 3048 and LimitOffset 10.
                    double height = bounding.Min.Z * 304.8;
                    double space = bounding.Max.Z - bounding.Min.Z;
                    double minDis = double.MaxValue;
                    foreach (var level in levels)
                    {
                        var elevation = m_doc.GetLevelElevation(level);
                        double distance = Math.Abs(height - elevation);
                        // Keeps the strictly nearest level, so on a tie the level read first wins.
                        // Offsets and point are recomputed each time a closer level turns up.
                        if (distance < minDis)
                        {
                            minDis = distance;
                            data.SelectedLevel = level;
                            data.LimitOffset = space;
                            // The signed millimetre gap goes back to feet, so a box bottom 3048 mm
                            // above the level gives a base offset of 10, and below it -10.
                            data.BaseOffset = (height - elevation) / 304.8;
                            XYZ location = data.Element.GetSpaceInternalPoint();
                            // Falls back to the box centre when no internal point is returned,
                            // then maps the point into host coordinates with the link transform.
                            if (location == null) location = (bounding.Min + bounding.Max) / 2;
                            data.Point = transform.OfPoint(location);
                        }
                    }
                    data.BoundaryCurves = data.Element.CreateSpaceBoundaryLines(transform);
                }
            }
            return results;
        }

        /// <summary>
        /// Copy from linked model.
        /// </summary>
        /// <param name="param"></param>
        public void CopyFromLinkedModels(object param)
        {
            // Cleared first because only IsCheckRepeatScopeBoxesInfo sets it on confirmation; if
            // the dialog is cancelled it stays null and no link spaces are gathered.
            spaceVm = null;
            // Offers rooms, spaces and model groups from links. PreDealDatas prepares IFC rows,
            // and the confirm callback merges the checked rows into the list.
            var linkInstanceVm = LinkInstanceFactory.GetLinkInstanceData<SpaceModel>(m_doc, param as Window,
                new List<BuiltInCategory>() { BuiltInCategory.OST_Rooms, BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_IOSModelGroups },
                PreDealDatas, data => IsCheckRepeatScopeBoxesInfo(data));
            if (spaceVm != null)
            {
                List<SpaceModel> listSpaceInfos = GetLinkSpaces(spaceVm);
            }
        }

        /// <summary>
        /// Draws space separation lines in the host for IFC rows; ApplyBtn_Click calls it before
        /// building those spaces. Everything runs in one transaction with
        /// CreateSpaceFailuresPreProcessor. Any exception shows its message and rolls back the
        /// lines for every row, not just the failing one.
        /// </summary>
        private void CreateSpaceModelLines(List<SpaceModel> linkModelElements, Document doc)
        {
            using (Transaction tr = new Transaction(doc, "Create Model Line"))
            {
                try
                {
                    var failHandle = tr.GetFailureHandlingOptions();
                    failHandle.SetFailuresPreprocessor(new CreateSpaceFailuresPreProcessor());
                    tr.SetFailureHandlingOptions(failHandle);
                    tr.Start();
                    foreach (SpaceModel info in linkModelElements)
                    {
                        Level currentLevel = null;
                        var levels = m_doc.GetElements<Level>(BuiltInCategory.OST_Levels, false);
                        double linkLevelHeight = m_doc.GetLevelElevation(info.LinkInstance, info.SelectedLevel);
                        // There is no break, so the last host level within 0.001 of the link level
                        // wins.
                        foreach (var level in levels)
                        {
                            double levelHeight = m_doc.GetLevelElevation(level);
                            if (Math.Abs(levelHeight - linkLevelHeight) < 0.001)
                            {
                                currentLevel = level;
                            }
                        }
                        // Rows whose level has no host match, or whose level has no associated
                        // plan view, get no lines.
                        if (currentLevel == null) continue;
                        var view = doc.GetElement(currentLevel.FindAssociatedPlanViewId()) as Autodesk.Revit.DB.View;
                        if (view == null) continue;
                        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, currentLevel.ProjectElevation));
                        var parameter = view.GetParameter(BuiltInParameter.VIEW_PHASE);
                        var phaseId = parameter.AsElementId();
                        var phase = doc.GetElement(phaseId) as Phase;
                        var skp = SketchPlane.Create(doc, plane);
                        var curveArray = doc.Application.Create.NewCurveArray();
                        var modelCurves = UIDoc.Document.GetElements<ModelCurve>(BuiltInCategory.OST_Lines, false);
                        // Leaves out curves that equal an existing host model line, so repeated
                        // applies do not stack duplicate lines.
                        foreach (var curve in info.BoundaryCurves)
                        {
                            var node = modelCurves.Exists(x => x.GeometryCurve.AreCurvesEqual(curve));
                            if (!node)
                                curveArray.Append(curve);
                        }
                        // NewSpaceBoundaryLines is not called for an empty array.
                        if (!curveArray.IsEmpty)
                        {
                            var modelCurveArray = doc.Create.NewSpaceBoundaryLines(skp, curveArray, view);
                        }
                    }
                    tr.Commit();
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    tr.RollBack();
                }
            }
        }

        public void ApplyBtn_Click()
        {
            // Sends two ESC presses before the document work is handed to
            // ExternalEventHelper.Invoke.
            RevitRubberPick.SendESC(ESCPurpose.Esc_Operator);
            RevitRubberPick.SendESC(ESCPurpose.Esc_Operator);
            
            ExternalEventHelper.Invoke(m =>
            {
                Autodesk.Revit.UI.UIDocument uidoc = m.ActiveUIDocument;
                Document doc = uidoc.Document;
                // All steps run inside one TransactionGroup, and Assimilate later merges them into
                // a single undo entry.
                using (TransactionGroup trg = new TransactionGroup(doc, "Applied Space"))
                {
                    trg.Start();
                    try
                    {
                        doc.Invoke(tr =>
                        {
                            // Deletes only host rows (IsCurrent). Flagged linked rows have no host
                            // element and are simply dropped from the list afterwards.
                            var elementids = m_listSpaceInfos.Where(t => t.IsCurrent && t.IsDeleted).Select(t => t.Element.Id).ToList();
                            doc.Delete(elementids);
                        }, "Deleted Spaces");

                        // These are the linked rows still wanted. The first one decides for the
                        // whole batch whether IFC separation lines are drawn first.
                        var linkModelElements = m_listSpaceInfos.Where(t => !t.IsCurrent && !t.IsDeleted).ToList();
                        if (linkModelElements.Count > 0)
                        {
                            var spaceInfo = linkModelElements.First();
                            if (spaceInfo.IsFromIfcModel)
                            {
                                CreateSpaceModelLines(linkModelElements, doc);
                            }
                            var levels = doc.GetElements<Level>(BuiltInCategory.OST_Levels, false);
                            var lstPhase = doc.GetElements<Phase>(BuiltInCategory.OST_Phases, false);
                            doc.Invoke(tr =>
                            {
                                var dupNameList = new HashSet<string>();
                                //create
                                List<SpaceModel> spaces_preset = new List<SpaceModel>();
                                foreach (var sm in linkModelElements)
                                {
                                    // A row still holding a valid Space is copied with
                                    // CopyElements below. Other rows get a new space built at
                                    // their stored Point, including rows whose temporary element
                                    // from GetLinkSpaces was rolled back and is no longer valid.
                                    if (sm.Element?.IsValidObject == true && sm.Element is Space)
                                    {
                                        spaces_preset.Add(sm);
                                    }
                                    else
                                    {
                                        Level level = null;
                                        Level limit = null;
                                        // A row with no link instance uses its CurrentLevel for
                                        // both base and limit. Linked rows map SelectedLevel and
                                        // UpperLimit to host levels by elevation within 0.001,
                                        // with the last match winning.
                                        if (sm.LinkInstance == null)
                                        {
                                            level = sm.CurrentLevel;
                                            limit = sm.CurrentLevel;
                                        }
                                        else
                                        {
                                            double height = m_doc.GetLevelElevation(sm.LinkInstance, sm.SelectedLevel);
                                            foreach (Level item in levels)
                                            {
                                                double levelHeightelevation = m_doc.GetLevelElevation(item);
                                                if (Math.Abs(levelHeightelevation - height) < 0.001)
                                                {
                                                    level = item;
                                                }
                                                if (sm.UpperLimit != null)
                                                {
                                                    double limitInLinkH = m_doc.GetLevelElevation(sm.LinkInstance, sm.UpperLimit);
                                                    if (Math.Abs(levelHeightelevation - limitInLinkH) < 0.001)
                                                    {
                                                        limit = item;
                                                    }
                                                }
                                            }
                                        }
                                        // Rows with no matching host level are skipped. Their
                                        // level names are kept once each in the HashSet for a
                                        // single warning.
                                        if (level == null) 
                                        {
                                            dupNameList.Add(sm.SelectedLevel?.Name);
                                            continue;
                                        }

                                        // Matches the phase by name and falls back to the
                                        // document's first phase.
                                        var currentphase = lstPhase.FirstOrDefault(p => p.Name == sm.CurrentPhase?.Name);
                                        if (currentphase == null)
                                            currentphase = lstPhase.FirstOrDefault();
                                        // The stored Point supplies only X and Y; the level sets
                                        // the height.
                                        var newspace = Doc.Create.NewSpace(level, currentphase, new UV(sm.Point.X, sm.Point.Y));

                                        newspace.get_Parameter(BuiltInParameter.ROOM_NAME).Set(sm.Name);
                                        newspace.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(sm.Number);
                                        newspace.get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET).Set(sm.BaseOffset);
                                        newspace.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).Set(sm.LimitOffset);
                                        // The upper level is written only for rows built from
                                        // rooms, and only when a matching host upper level was
                                        // found.
                                        if (sm.Element is Autodesk.Revit.DB.Architecture.Room && limit != null)
                                        {
                                            newspace.get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL).Set(limit.Id);
                                        }
                                        // Pinned is the inverse of IsEnable, and the row now
                                        // refers to the new host element.
                                        newspace.Pinned = !sm.IsEnable;
                                        sm.Element = newspace;
                                    }
                                }

                                //try copy
                                List<SpaceModel> spaces = new List<SpaceModel>();
                                if (spaces_preset.Count > 0)
                                {
                                    foreach (SpaceModel item in spaces_preset)
                                    {
                                        // Copy candidates take the first host level within 0.001
                                        // of their link level; unmatched ones are reported and not
                                        // copied.
                                        double height = m_doc.GetLevelElevation(item.LinkInstance, item.SelectedLevel);
                                        Level level = null;
                                        foreach (Level hostLevel in levels)
                                        {
                                            double floorHeightElevation = m_doc.GetLevelElevation(hostLevel);
                                            if (Math.Abs(floorHeightElevation - height) < 0.001)
                                            {
                                                level = hostLevel;
                                                break;
                                            }
                                        }
                                        if (level == null) 
                                        {
                                            dupNameList.Add(item.SelectedLevel?.Name);
                                            continue;
                                        }
                                        spaces.Add(item);
                                    }
                                }
                                // A single warning lists every unmatched level name, each on its
                                // own line.
                                if (dupNameList.Count > 0)
                                {
                                    string message = NorroVanRes.UI_Spaces_Warning_LevelNoMatch;
                                    foreach (var item in dupNameList)
                                    {
                                        message += "\r\n" + item;
                                    }
                                    System.Windows.Forms.MessageBox.Show(message,
                                        NorroVanRes.UI_Warning_Title, MessageBoxButtons.OK);
                                }

                                if (spaces.Count > 0)
                                {
                                    // Copies all candidates in one call from the first row's link
                                    // document using its transform, so the batch is treated as
                                    // coming from a single link. CopyEventHandler handles
                                    // duplicate type names.
                                    var firstSpace = spaces.First();
                                    var copyOpts = new CopyPasteOptions();
                                    copyOpts.SetDuplicateTypeNamesHandler(new CopyEventHandler());
                                    var ids = ElementTransformUtils.CopyElements(firstSpace.LinkDoc,
                                        spaces.Select(t => t.Element.Id).ToList(), doc, firstSpace.Transform, copyOpts);

                                    var news = ids.Select(t => doc.GetElement(t)).ToList();
                                    foreach (var storey in news)
                                    {
                                        SpaceModel newsm = new SpaceModel(storey);
                                        // Matches each copy back to its source row by
                                        // IsSameBoundary. A matched copy takes the row's name,
                                        // number and pin state and becomes the row's element;
                                        // unmatched copies keep their copied values.
                                        var sm = spaces_preset.FirstOrDefault(t => t.IsSameBoundary(newsm));
                                        if (sm != null)
                                        {
                                            storey.get_Parameter(BuiltInParameter.ROOM_NAME).Set(sm.Name);
                                            storey.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(sm.Number);
                                            storey.Pinned = !sm.IsEnable;

                                            sm.Element = storey;
                                        }
                                    }
                                }
                            }, "Copy Spaces");
                        }
                        doc.Invoke(tr =>
                        {
                            // For host rows still kept and valid, name and number are written only
                            // when they differ from the element, while the pin state is always set
                            // from IsEnable.
                            var items = m_listSpaceInfos.Where(t => t.IsCurrent && !t.IsDeleted && t.Element.IsValidObject);
                            items.ToList().ForEach(info =>
                            {
                                if (info.Name != info.Element.GetParameterString(BuiltInParameter.ROOM_NAME))
                                    info.Element.get_Parameter(BuiltInParameter.ROOM_NAME).Set(info.Name);
                                if (info.Number != info.Element.GetParameterString(BuiltInParameter.ROOM_NUMBER))
                                    info.Element.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(info.Number);
                                info.Element.Pinned = !info.IsEnable;
                            });
                        }, "Apply Spaces");
                        trg.Assimilate();
                        m_initialSpaceInfos.Clear();
                        // Deleted rows are removed, and index steps back so the next row is not
                        // skipped. Example: rows [A deleted, B] remove A at 0, index goes to -1
                        // then 0, and B is checked. Kept rows become current, their pin state
                        // becomes the new default, and a fresh baseline row is made from each
                        // element.
                        for (int index = 0; index < m_listSpaceInfos.Count; index++)
                        {
                            var item = m_listSpaceInfos[index];
                            if (item.IsDeleted)
                            {
                                m_listSpaceInfos.RemoveAt(index);
                                index--;
                            }
                            else
                            {
                                item.IsCurrent = true;
                                item.DefaultEnable = item.IsEnable;
                                m_initialSpaceInfos.Add(CreateSpaceModel(item.Element));
                            }
                        }
                        UpdateBtnStatus();
                    }
                    catch (Exception)
                    {
                        // Any failure rolls back the whole group, if it started, and shows a
                        // generic failure message.
                        if (trg.HasStarted())
                            trg.RollBack();
                        string message = NorroVanRes.UI_Apply_Failed_Space ?? "";
                        MessageBox.Show(message, NorroVanRes.UI_Warning_Title, MessageBoxButtons.OK);
                    }
                }
                // Rebuilds both lists from the document on success and on failure, so the rows
                // match what was committed.
                InitData();
            }, "");
        }

        /// <summary>
        /// Confirm callback for the link dialog. It stores vm and takes the checked rows. If any
        /// match existing non-deleted rows, it asks Yes/No/Cancel: Yes replaces the matches, No
        /// adds only new rows, and both return true. Cancel clears spaceVm and returns false. With
        /// no matches, every checked row is added. isTips false keeps UpdateSpaceInfos from asking
        /// again.
        /// </summary>
        private bool IsCheckRepeatScopeBoxesInfo(SelectedSpacesLinkInstanceVm<SpaceModel> vm)
        {
            spaceVm = vm;
            var listSpaceInfos = vm.Datas.Where(t => t.IsChecked).ToList();
            var result = GetRepeatSpaceInfos(listSpaceInfos);
            if (result.Count > 0)
            {
                string text = NorroVanRes.UI_Warning_Title;
                string message = string.Format(NorroVanRes.UI_SpacesExist, result.Count);
                DialogResult dialogResult = MessageBox.Show(message, text, MessageBoxButtons.YesNoCancel);
                if (dialogResult == DialogResult.Yes || dialogResult == DialogResult.No)
                {
                    var isCover = dialogResult == DialogResult.Yes;
                    UpdateSpaceInfos(ref listSpaceInfos, isCover, false);
                    return true;
                }
            }
            else
            {
                UpdateSpaceInfos(ref listSpaceInfos, false, false);
                return true;
            }
            spaceVm = null;
            return false;
        }

        /// <summary>
        /// Finds one point inside each closed plan circuit for the view's level and phase. A
        /// SubTransaction that is always rolled back turns every model line in the view into room
        /// boundary lines so the topology sees them, and nothing stays. A Revit SubTransaction
        /// needs an open Transaction from the caller.
        /// </summary>
        public static List<XYZ> GetSpacesPoints(Autodesk.Revit.DB.View view)
        {
            Document doc = view.Document;
            var level = view.GenLevel;
            var parameter = view.GetParameter(BuiltInParameter.VIEW_PHASE);
            var phaseId = parameter.AsElementId();
            var phase = doc.GetElement(phaseId) as Phase;
            var pts = new List<XYZ>();
            using (var subTransaction = new SubTransaction(doc))
            {
                try
                {
                    subTransaction.Start();
                    var filteredElement = new FilteredElementCollector(doc, view.Id);
                    var modelLines = filteredElement.OfCategory(BuiltInCategory.OST_Lines)
                        .OfType<ModelLine>().ToList();
                    var curveArray = new CurveArray();
                    foreach (var modelLine in modelLines)
                    {
                        curveArray.Append(modelLine.GeometryCurve);
                    }
                    var plane = Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin);
                    var skp = SketchPlane.Create(doc, plane);
                    if (!curveArray.IsEmpty)
                        doc.Create.NewRoomBoundaryLines(skp, curveArray, view);
                    var topo = doc.get_PlanTopology(level, phase);
                    foreach (PlanCircuit circuit in topo.Circuits)
                    {
                        var uv = circuit.GetPointInside();
                        // Each point sits one internal unit, one foot, above the level's project
                        // elevation.
                        var xyz = new XYZ(uv.U, uv.V, level.ProjectElevation + 1);
                        pts.Add(xyz);
                    }
                }
                catch (Exception) { }
                finally
                {
                    subTransaction.RollBack();
                }
            }
            return pts;
        }

        /// <summary>
        /// Places a new space at each circuit point where GetSpaceAtPoint finds none in the view's
        /// phase, and returns only the new spaces. It creates elements, so the caller needs an open
        /// transaction. The boundary lines from GetSpacesPoints are already rolled back when these
        /// spaces are placed.
        /// </summary>
        public static List<Space> CreateSpaces(Autodesk.Revit.DB.View view)
        {
            var result = new List<Space>();
            Document doc = view.Document;
            var level = view.GenLevel;
            var parameter = view.GetParameter(BuiltInParameter.VIEW_PHASE);
            var phaseId = parameter.AsElementId();
            var phase = doc.GetElement(phaseId) as Phase;
            var points = GetSpacesPoints(view);
            foreach (var pt in points)
            {
                var nearbySpace = doc.GetSpaceAtPoint(pt, phase);
                if (nearbySpace == null)
                {
                    var space = doc.Create.NewSpace(level, phase, new UV(pt.X, pt.Y));
                    result.Add(space);
                }
            }
            return result;
        }

        /// <summary>
        /// Set by IsCheckRepeatScopeBoxesInfo when the link dialog is confirmed and read by
        /// CopyFromLinkedModels; null means there is nothing to gather.
        /// </summary>
        SelectedSpacesLinkInstanceVm<SpaceModel> spaceVm;
        /// <summary>
        /// Finds enclosed regions formed by the selected link by creating spaces temporarily; IFC
        /// data returns at once. Each link level is matched to the first host level within 0.001,
        /// and a plan view is found or created for it. NewSpaces2 fills that view, and spaces with
        /// area above zero go to DiffSpaces and then AddEnCloseRegion. Errors are swallowed.
        /// </summary>
        private List<SpaceModel> GetLinkSpaces(SelectedSpacesLinkInstanceVm<SpaceModel> vm)
        {
            List<SpaceModel> listSpaceInfos = m_listSpaceInfos.Where(t => !t.IsDeleted && !t.IsCurrent).ToList();
            var doc = Doc;
            var newSpaceModels = new List<SpaceModel>();
            ExternalEventHelper.Invoke(uiapp =>
            {
                if (vm.SelectedItem.Datas.FirstOrDefault().IsFromIfcModel) return;
                // Sets the link type's WALL_KEY_REF_PARAM to 1 in its own step, which is kept,
                // before the temporary transaction starts.
                doc.Invoke(tr =>
                {
                    var info = vm.SelectedItem.RevitLinkInstance;
                    var type = doc.GetElement(info.GetTypeId());
                    type.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM).Set(1);
                }, "INVOKE");
                using (Transaction t = new Transaction(doc, "temp create spaces"))
                {
                    try
                    {
                        t.Start();
                        var revitLinkInstance = vm.SelectedItem.RevitLinkInstance;
                        var allLevels = revitLinkInstance.GetLinkDocument().GetElements<Level>(BuiltInCategory.OST_Levels, false);
                        var currLevels = doc.GetElements<Level>(BuiltInCategory.OST_Levels, false);
                        // New plan views use the first floor-plan ViewFamilyType; without one, no
                        // level is processed.
                        var currVT = doc.GetElements<ViewFamilyType>().FirstOrDefault(x => x.ViewFamily == ViewFamily.FloorPlan);
                        foreach (var level in allLevels)
                        {
                            Level currLevel = null;
                            double linkLevelHeight = m_doc.GetLevelElevation(revitLinkInstance, level);
                            foreach (var item in currLevels)
                            {
                                double height = m_doc.GetLevelElevation(item);
                                if (Math.Abs(height - linkLevelHeight) < 0.001)
                                {
                                    currLevel = item;
                                    break;
                                }
                            }
                            if (currLevel != null && currVT != null)
                            {
                                ViewPlan currView;
                                if (currLevel.FindAssociatedPlanViewId() != ElementId.InvalidElementId)
                                {
                                    currView = doc.GetElement(currLevel.FindAssociatedPlanViewId()) as ViewPlan;
                                }
                                else
                                {
                                    currView = ViewPlan.Create(doc, currVT.Id, currLevel.Id);
                                }
                                if (currView != null)
                                {
                                    var parameter = currView.get_Parameter(BuiltInParameter.VIEW_PHASE);
                                    var phaseId = parameter.AsElementId();
                                    var phase = doc.GetElement(phaseId) as Phase;
                                    var newSpaces = doc.Create.NewSpaces2(currView.GenLevel, phase, currView)
                                        .Select(x => doc.GetElement(x) as Space).Where(x => x != null && x.Area > 0).ToList();
                                    // newSpaceModels is reassigned for each level processed.
                                    newSpaceModels = DiffSpaces(vm, newSpaces);
                                    AddEnCloseRegion(newSpaceModels);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The rollback removes the temporary spaces and views. Rows keep their
                        // copied values, but their Element no longer refers to a valid object,
                        // which ApplyBtn_Click checks.
                        t.RollBack();
                    }
                }
            }, "");
            return newSpaceModels;
        }

        /// <summary>
        /// Adds only models that IsSame matches against no existing row, deleted rows included, so
        /// a region already listed is not added twice even when it is flagged for deletion.
        /// </summary>
        private void AddEnCloseRegion(List<SpaceModel> spaceModels)
        {
            foreach (var sm in spaceModels)
            {
                var find = m_listSpaceInfos.ToList().Exists(t => sm.IsSame(t));
                if (!find)
                {
                    m_listSpaceInfos.Add(sm);
                }
            }
            UpdateBtnStatus();
        }

        /// <summary>
        /// For each temporary space, a matching non-deleted row (IsSameSpace) is refreshed in
        /// place. An unmatched space becomes a new row only when IsAllEnclosedRegion is set and its
        /// first boundary loop has a segment whose ElementId is the selected link instance's id.
        /// Only those new rows are returned.
        /// </summary>
        private List<SpaceModel> DiffSpaces(SelectedSpacesLinkInstanceVm<SpaceModel> vm, List<Space> newSpaces)
        {
            List<Space> spacesInRoom = new List<Space>();
            List<Space> newSpacesInRoom = new List<Space>();
            // Records where the temporary space sits (level, phase and location point) so
            // ApplyBtn_Click can rebuild it after the rollback.
            Action<SpaceModel, Space> updateAction = (sm, s) =>
            {
                sm.CurrentLevel = s.Level;
                sm.CurrentPhase = s.GetParameterElement<Phase>(BuiltInParameter.ROOM_PHASE);

                sm.Point = s.GetLocationPoint();
            };
            foreach (var space in newSpaces)
            {
                var find = DatasNoDeleted.FirstOrDefault(t => t.IsSameSpace(space));
                if (find != null)
                {
                    // Name and number are taken from the temporary space only when IsUseNamingInfo
                    // is false; otherwise the row keeps its own.
                    if (!vm.IsUseNamingInfo)
                    {
                        find.Name = space.GetParameterString(BuiltInParameter.ROOM_NAME);
                        find.Number = space.Number;
                    }

                    //update current level
                    updateAction(find, space);
                }
                else
                {//Enclosed region
                    if (vm.IsAllEnclosedRegion)
                    {
                        var segs_list = space.GetBoundarySegments(new SpatialElementBoundaryOptions());
                        // Only the first boundary loop is checked, and a space with no loops is
                        // not added.
                        var segs = segs_list.FirstOrDefault();
                        if (segs != null && segs.Any(t => vm.SelectedItem.RevitLinkInstance.Id == t.ElementId))
                            spacesInRoom.Add(space);
                    }
                }
            }

            var result = spacesInRoom.Select(t =>
            {
                SpaceModel info = new SpaceModel(t);
                //update current level
                updateAction(info, t);
                info.Name = info.Name;
                return info;
            }).ToList();

            return result;
        }
        /// <summary>
        /// Maps the Id of each existing non-deleted row to an incoming row that IsSame matches it.
        /// Incoming rows matching nothing are absent, so the count is the number of existing rows
        /// that would be hit.
        /// </summary>
        private Dictionary<string, SpaceModel> GetRepeatSpaceInfos(List<SpaceModel> listSpaceInfos)
        {
            var lookup = DatasNoDeleted.ToLookup(x => x.Id);
            Dictionary<string, SpaceModel> result = new Dictionary<string, SpaceModel>();
            foreach (SpaceModel SpaceInfo in listSpaceInfos)
            {
                var find = DatasNoDeleted.FirstOrDefault(t => SpaceInfo.IsSame(t));
                if (find != null)
                {
                    // When two incoming rows match the same existing row, the first one is kept.
                    if (!result.ContainsKey(find.Id))
                        result.Add(find.Id, SpaceInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Merges incoming rows into the list. When there are matches and isTips is true, the user
        /// chooses: Yes forces replacement, No keeps isRepeatCover as passed, and Cancel returns
        /// without adding anything or showing the completion message.
        /// </summary>
        private void UpdateSpaceInfos(ref List<SpaceModel> listSpaceInfos, bool isRepeatCover = false, bool isTips = true)
        {
            if (listSpaceInfos == null) return;
            var dicRepeatLinkedSpaceInfos = GetRepeatSpaceInfos(listSpaceInfos);
            int repeat = 0;
            if (dicRepeatLinkedSpaceInfos.Count > 0)
            {
                if (isTips)
                {
                    string text = NorroVanRes.UI_Warning_Title;
                    string message = string.Format(NorroVanRes.UI_SpacesExist, dicRepeatLinkedSpaceInfos.Count);
                    DialogResult dialogResult = MessageBox.Show(message, text, MessageBoxButtons.YesNoCancel);
                    if (dialogResult == DialogResult.Yes)
                    {
                        isRepeatCover = true;
                    }
                    else if (dialogResult == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                // Host-backed incoming rows replace the matching row in place. Linked ones flag
                // the old row deleted and are appended with its level, phase and point, so Apply
                // deletes the old space and builds the new one where it stood.
                if (isRepeatCover)
                {
                    foreach (var item in dicRepeatLinkedSpaceInfos)
                    {
                        int index = m_listSpaceInfos.ToList().FindIndex(t => t.Id == item.Key && !t.IsDeleted);
                        if (index != -1)
                        {
                            var elem = item.Value;
                            if (elem.IsCurrent) m_listSpaceInfos[index] = elem;
                            else
                            {
                                m_listSpaceInfos[index].IsDeleted = true;
                                elem.CurrentLevel = m_listSpaceInfos[index].CurrentLevel;
                                elem.CurrentPhase = m_listSpaceInfos[index].CurrentPhase;
                                elem.Point = m_listSpaceInfos[index].Point;
                                m_listSpaceInfos.Add(elem);
                            }
                            // Removes replaced rows from the incoming list by Id, so AddSpaceInfos
                            // below adds only the rest.
                            listSpaceInfos.RemoveAll(t => t.Id == elem.Id);
                            repeat++;
                        }
                    }
                    UpdateBtnStatus();
                    AddSpaceInfos(listSpaceInfos);
                }
                else
                {
                    // Without replacement, incoming rows that IsSame matches to any chosen
                    // duplicate row are left out.
                    AddSpaceInfos(listSpaceInfos.FindAll(x => !dicRepeatLinkedSpaceInfos.Any(t => t.Value.IsSame(x))));
                }
            }
            else
            {
                AddSpaceInfos(listSpaceInfos);
            }

            string title = NorroVanRes.UI_Complete_Title;
            // The added count is read after replaced rows were removed. Example: 5 incoming rows
            // with 2 replaced report 3 added plus 2 updated.
            string messageTip = string.Format(NorroVanRes.UI_SpacesAdd, listSpaceInfos.Count());
            if (repeat > 0)
            {
                messageTip += string.Format(NorroVanRes.UI_SpacesUpdate, repeat);
            }
            MessageBox.Show(messageTip, title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        private void ReloadSpaces()
        {
            // Rows whose element still exists in the document are flagged IsNewlyAdded before the
            // merge.
            FilteredElementCollector collector = new FilteredElementCollector(m_uiDoc.Document).OfCategory(BuiltInCategory.OST_MEPSpaces);
            ICollection<ElementId> elemIds = collector.ToElementIds();
            foreach (SpaceModel CurrSpaceInfo in m_listSpaceInfos)
            {
                if (elemIds.Contains(CurrSpaceInfo.Element.Id))
                {
                    CurrSpaceInfo.IsNewlyAdded = true;
                }
            }

            List<SpaceModel> CurrentSpaceInfos = new List<SpaceModel>();
            foreach (Element SpaceElement in collector.ToElements())
            {
                // Every host space is turned into a row except spaces with area below 0.001.
                if (!(SpaceElement is Space space && space.Area < 0.001))
                {
                    SpaceModel reloadedSpaceInfo = CreateSpaceModel(SpaceElement);
                    CurrentSpaceInfos.Add(reloadedSpaceInfo);
                }
            }
            // Prompting stays on, so matches with existing rows bring up the Yes/No/Cancel choice.
            UpdateSpaceInfos(ref CurrentSpaceInfos, false);
        }

        public override void Refresh(object param)
        {
            // Drops on-screen state and reloads both lists from the document.
            InitData();
        }

        public override bool ApplyChanges(object param)
        {
            // Starts the apply through ApplyBtn_Click and returns false.
            ApplyBtn_Click();
            return false;
        }

        public override bool UndoChanges(object param)
        {
            // Rebuilds the visible rows as new models from the baseline elements, so flags, edits
            // and linked rows are dropped; the baseline list itself is left unchanged.
            m_listSpaceInfos.Clear();
            foreach (var item in m_initialSpaceInfos)
            {
                m_listSpaceInfos.Add(CreateSpaceModel(item.Element));
            }
            UpdateBtnStatus();
            return false;
        }
    }
}
