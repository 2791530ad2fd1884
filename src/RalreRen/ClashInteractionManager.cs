/*
 * Gathers sets of element UniqueIds for clash checking, grouped by source document, and builds the
 * lists that feed the filter choices (project names, level names, category/family trees, MEP
 * system types). Results are grouped under RevitCommon.CurrentProjectId for the open project or
 * under a RevitLinkInstance's UniqueId for a linked file. Most gatherers walk a list of link
 * instances that also holds one null entry for the open project, resolve each to its document, and
 * filter elements by the categories from CategoryManager. The selection methods take a ref
 * dictionary, replace it with a new one once gathering starts, and return true when it ends up
 * with at least one key. Other methods read or replace the Revit selection to show or highlight
 * elements.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using System.Windows.Forms;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace RalreRen
{
    using ElementId = Autodesk.Revit.DB.ElementId;

    /// <summary>
    /// Holds only static methods and keeps no state between calls, so each method reads the live
    /// UIDocument and its links each time it is called.
    /// </summary>
    public class ClashInteractionManager
    {
        #region Highlight and pick Interface.

        /// <summary>
        /// Returns whether a valid element is pre-selected.
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <returns></returns>
        public static bool HasPreselectedObject(UIDocument uiDoc)
        {
            // A missing UI document is reported as having no valid preselection rather than
            // raising an error.
            if (uiDoc == null)
            {
                return false;
            }

            var doc = uiDoc.Document;
            var preselectedElementIds = uiDoc.Selection.GetElementIds();

            // The ClashFilter is built only when something is selected, and the loop returns true
            // at the first element it allows, so one allowed element among many non-clash elements
            // is enough; an empty selection or one where nothing passes gives false.
            if (preselectedElementIds != null && preselectedElementIds.Count != 0)
            {
                var categoryFilter = new ClashFilter(doc);
                foreach (ElementId id in preselectedElementIds)
                {
                    var elem = doc.GetElement(id);
                    if (categoryFilter.AllowElement(elem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void UnhighlightObjects(UIDocument uiDoc)
        {
            if (uiDoc != null)
            {
                var doc = uiDoc.Document;
                var selection = uiDoc.Selection;
                // Passing an empty id list to SetElementIds clears the current Revit selection,
                // which removes the highlight left by highlightObjects or GetPreSelectedClash.
                List<ElementId> list = new List<ElementId>();
                selection.SetElementIds(list);
            }
        }

        /// <summary>
        /// Making pick action in Revit UI - pick from link file.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <returns></returns>
        public static bool SelectClashObjects(UIDocument _uidoc, string message, ref Dictionary<string, HashSet<string>> dicLinkIdToElementIds)
        {
            // Both variables are declared outside the loop and reset for each picked reference, so
            // each reference starts out keyed to the current project with no element.
            string linkId = null;
            Element element = null;
            {
                if (_uidoc == null)
                {
                    return false;
                }
                // The mouse handlers from SHPickObjects are attached before Start so they receive
                // events during the whole pick; the hook is stopped on both the success path and
                // the exception path below.
                var hook = new SHThreadHook();
                hook.OnMouseDown += new MouseEventHandler(SHPickObjects.PickMouseDownEventHandler);
                hook.OnMouseUp += new MouseEventHandler(SHPickObjects.PickMouseUpEventHandler);
                hook.OnMouseMove += new MouseEventHandler(SHPickObjects.PickMouseMoveEventHandler);
                hook.Start();

                var doc = _uidoc.Document;
                var selection = _uidoc.Selection;

                // Get reference.
                try
                {
                    // The two ValidCategoryFilter instances differ only in their boolean flag;
                    // both are passed to SHPickObjects.PickObjects along with the prompt message.
                    var selRef = 
                        SHPickObjects.PickObjects(_uidoc, message,
                        new ValidCategoryFilter(doc, false),
                        new ValidCategoryFilter(doc, true), null);

                    // The caller's dictionary is replaced only after PickObjects returns, so if
                    // the pick throws, the dictionary the caller passed in is left as it was.
                    dicLinkIdToElementIds = new Dictionary<string, HashSet<string>>();
                    foreach (Reference reference in selRef)
                    {
                        linkId = RevitCommon.CurrentProjectId;
                        element = null;
                        // A positive linked element id means the reference points into a linked
                        // file: the element is read from the link document and grouped under the
                        // link instance's UniqueId. Two picks in the same link therefore share one
                        // key and give two ids.
                        if (reference.LinkedElementId.GetValue() > 0)
                        {
                            var link = doc.GetElement(reference.ElementId) as RevitLinkInstance;
                            var linkDoc = link.GetLinkDocument();
                            element = linkDoc.GetElement(reference.LinkedElementId);
                            linkId = link.UniqueId;
                        }
                        else
                        {
                            element = doc.GetElement(reference.ElementId);
                        }
                        // References whose element cannot be found are skipped; picking the same
                        // element twice adds one entry because the values are HashSets.
                        if (element != null)
                        {
                            if (!dicLinkIdToElementIds.ContainsKey(linkId))
                            {
                                dicLinkIdToElementIds.Add(linkId, new HashSet<string>());
                            }
                            dicLinkIdToElementIds[linkId].Add(element.UniqueId);
                        }
                    }
                }
                catch (Exception)
                {
                    // The hook is stopped before the exception is rethrown so that it does not
                    // keep intercepting mouse events after a failed or aborted pick.
                    hook.Stop();
                    throw;
                }

                hook.Stop();
                // True only when at least one picked element was resolved and recorded.
                return (dicLinkIdToElementIds != null && dicLinkIdToElementIds.Count > 0);
            }
        }

        /// <summary>
        /// Selector all the valid element in current active view.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <returns></returns>
        public static bool SelectClashInCurrentView(UIDocument _uidoc, ref Dictionary<string, HashSet<string>> dicLinkIdToElementIds)
        {
            if (_uidoc == null)
            {
                return false;
            }

            try
            {
                // The list holds a single null entry, which stands for the current document, so
                // the loop below visits the current document only.
                var ids = new List<Element>();
                ids.Insert(0, null);
                Autodesk.Revit.DB.View view = _uidoc.Document.ActiveView;

                IList<ElementFilter> filtersVis = new List<ElementFilter>();    // Visible in view.
                IList<ElementFilter> filtersAll = new List<ElementFilter>();    // All cate.
                ElementCategoryFilter filter;
                bool isHidden;
                // Each available category is checked against the active view: every category goes
                // into filtersAll, and only those not hidden in the view go into filtersVis.
                List<BuiltInCategory>.Enumerator iter = CategoryManager.GetAllAvailableCategorys().GetEnumerator();
                while (iter.MoveNext())
                {
                    var cate = iter.Current;
                    isHidden = view.GetCategoryHidden(new ElementId(cate));
                    filter = new ElementCategoryFilter(cate);
                    filtersAll.Add(filter);
                    if (!isHidden)
                    {
                        filtersVis.Add(filter);
                    }
                }
                dicLinkIdToElementIds = new Dictionary<string, HashSet<string>>();

                var idIter = ids.GetEnumerator();
                while (idIter.MoveNext())
                {
                    var host = idIter.Current;
                    var linkId = RevitCommon.CurrentProjectId;
                    var doc = _uidoc.Document;
                    // For a link entry, elements are grouped under the link instance's UniqueId
                    // and read from its document, and the link is skipped when the instance itself
                    // is hidden in the view.
                    if (host != null)
                    {
                        var link = host as RevitLinkInstance;
                        linkId = link.UniqueId;
                        doc = link.GetLinkDocument();
                        if (host.IsHidden(view))
                        {
                            continue;
                        }
                    }
                    if (doc == null)
                    {
                        continue;
                    }
                    FilteredElementCollector collector = null;
                    // For the current document the collector is scoped to its active view, so only
                    // elements that view shows are gathered, across all available categories.
                    if (host == null)
                    {
                        collector = new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType();
                        var filterOr = new LogicalOrFilter(filtersAll);
                        collector = collector.WherePasses(filterOr);
                    }
                    else if (host != null)
                    {
                        // For a linked document the collector covers the whole link document,
                        // limited to the categories visible in the host view.
                        collector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
                        var filterOr = new LogicalOrFilter(filtersVis);
                        collector = collector.WherePasses(filterOr);
                    }
                    if (collector != null && collector.GetElementCount() != 0)
                    {
                        var listVisible = collector.ToElements();
                        if (listVisible != null && listVisible.Count != 0)
                        {
                            // A key is created only when the collector returned elements, so a
                            // document with nothing matching adds no entry.
                            if (!dicLinkIdToElementIds.ContainsKey(linkId))
                            {
                                dicLinkIdToElementIds.Add(linkId, new HashSet<string>());
                            }

                            var iterVis = listVisible.GetEnumerator();
                            while (iterVis.MoveNext())
                            {
                                var visibleElem = iterVis.Current;
                                dicLinkIdToElementIds[linkId].Add(visibleElem.UniqueId);
                            }
                        }
                        continue;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            // True only when some document contributed at least one element.
            return (dicLinkIdToElementIds != null && dicLinkIdToElementIds.Count > 0);
        }
        #endregion

        #region Select Object by Filter.

        /// <summary>
        /// Get pre-selected elements.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <param name="dicLinkIdToElementIds"></param>
        /// <returns></returns>
        public static bool GetPreSelectedClash(UIDocument _uidoc, ref Dictionary<string, HashSet<string>> dicLinkIdToElementIds)
        {
            if (_uidoc == null)
            {
                return false;
            }
            ElementId id = null;
            Element hostElem = null;
            Element insulElem = null;
            Document doc = _uidoc.Document;
            UIDocument uidoc = _uidoc;
            try
            {
                // An empty selection returns false without replacing the caller's dictionary.
                var ids = uidoc.Selection.GetElementIds();
                if (ids.Count == 0)
                {
                    return false;
                }
                // All pipe and duct insulation in the document is collected once here and reused
                // by GetInsulation for each selected element.
                var insulFilter = new LogicalOrFilter(new ElementClassFilter(typeof(Autodesk.Revit.DB.Plumbing.PipeInsulation)),
                    new ElementClassFilter(typeof(Autodesk.Revit.DB.Mechanical.DuctInsulation)));
                var insulations = new FilteredElementCollector(_uidoc.Document).WherePasses(insulFilter).ToElements();
                var uniqueIds = new HashSet<string>();
                var newIds = new List<ElementId>();
                var idIter = ids.GetEnumerator();
                while (idIter.MoveNext())
                {
                    id = idIter.Current;
                    hostElem = doc.GetElement(id);
                    // Each selected element brings its insulation along. For example, selecting
                    // one insulated pipe yields newIds of insulation then pipe, and uniqueIds with
                    // two entries.
                    insulElem = GetInsulation(hostElem, insulations);
                    if (insulElem != null)
                    {
                        uniqueIds.Add(insulElem.UniqueId);
                        newIds.Add(insulElem.Id);
                    }
                    uniqueIds.Add(hostElem.UniqueId);
                    newIds.Add(id);
                }
                // The Revit selection is replaced by the expanded list so that attached insulation
                // also appears selected.
                uidoc.Selection.SetElementIds(newIds);

                // Only the current project key is used, since ids from Selection.GetElementIds are
                // resolved with doc.GetElement in the current document.
                dicLinkIdToElementIds = new Dictionary<string, HashSet<string>>();
                dicLinkIdToElementIds.Add(RevitCommon.CurrentProjectId, uniqueIds);
                return (uniqueIds.Count > 0);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get elements by projects filter.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <param name="projs"></param>
        /// <param name="dicLinkIdToElementIds"></param>
        /// <returns></returns>
        public static bool GetClashInProjects(UIDocument _uidoc, List<string> projs, ref Dictionary<string, HashSet<string>> dicLinkIdToElementIds)
        {
            string linkId = null;
            Document doc = null;
            // A null UI document or an empty project list yields false, leaving the caller's
            // dictionary untouched.
            if (_uidoc == null || projs == null || projs.Count == 0)
            {
                return false;
            }
            try
            {
                var linkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                var links = new FilteredElementCollector(_uidoc.Document).WherePasses(linkFilter).ToElements();
                // Null is appended after the links, so the current document is examined last.
                links.Add(null);

                IList<ElementFilter> filters = new List<ElementFilter>();
                List<BuiltInCategory>.Enumerator iter = CategoryManager.GetAllAvailableCategorys().GetEnumerator();
                while (iter.MoveNext())
                {
                    var cate = iter.Current;
                    filters.Add(new ElementCategoryFilter(cate));
                }
                dicLinkIdToElementIds = new Dictionary<string, HashSet<string>>();

                var linkIter = links.GetEnumerator();
                while (linkIter.MoveNext())
                {
                    var host = linkIter.Current;
                    linkId = RevitCommon.CurrentProjectId;
                    doc = _uidoc.Document;
                    if (host != null)
                    {
                        var link = host as RevitLinkInstance;
                        linkId = link.UniqueId;
                        doc = link.GetLinkDocument();
                    }
                    // Documents are matched by full PathName, the same value GetProjectNames uses
                    // as its keys; several instances of one linked file each match and each get
                    // their own key.
                    if (doc != null && projs.Contains(doc.PathName))
                    {
                        // Every non-type element in the available categories is taken; no view or
                        // level limit applies here.
                        var collector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
                        var filterOr = new LogicalOrFilter(filters);
                        var categoryCollector = collector.WherePasses(filterOr);
                        if (categoryCollector.GetElementCount() != 0)
                        {
                            var list = categoryCollector.ToElements();
                            if (list != null && list.Count != 0)
                            {
                                if (!dicLinkIdToElementIds.ContainsKey(linkId))
                                {
                                    dicLinkIdToElementIds.Add(linkId, new HashSet<string>());
                                }
                                var fileIter = list.GetEnumerator();
                                while (fileIter.MoveNext())
                                {
                                    var element = fileIter.Current;
                                    dicLinkIdToElementIds[linkId].Add(element.UniqueId);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (dicLinkIdToElementIds != null && dicLinkIdToElementIds.Count > 0);
        }

        /// <summary>
        /// Get elements by Level filter.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <param name="clashSettingData"></param>
        /// <param name="levels"></param>
        /// <param name="dicLinkIdToElementIds"></param>
        /// <returns></returns>
        public static bool GetClashInLevels(UIDocument _uidoc, ClashSettingData clashSettingData, List<string> levels, ref Dictionary<string, HashSet<string>> dicLinkIdToElementIds)
        {
            string linkId = null;
            Document doc = null;
            if (_uidoc == null || levels == null || levels.Count == 0)
            {
                return false;
            }
            try
            {
                doc = _uidoc.Document;

                var linkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                var links = new FilteredElementCollector(_uidoc.Document).WherePasses(linkFilter).ToElements();
                links.Add(null);

                // The tree filter is looked up by the hash code of the current document, and the
                // allowed project ids and categories are both derived from it.
                var treeFilter = clashSettingData.GetTreeFilterCollector(doc.GetHashCode());
                var projsName = clashSettingData.GetProjectsByTreeFilter(treeFilter);
                var categories = clashSettingData.GetCategoriesByTreeFilter(treeFilter);

                IList<ElementFilter> filters = new List<ElementFilter>();
                // A null category list means no category restriction, so all available categories
                // are used. Otherwise each stored value is cast to BuiltInCategory and INVALID
                // entries are dropped.
                if (categories == null)
                {
                    List<BuiltInCategory>.Enumerator iter = CategoryManager.GetAllAvailableCategorys().GetEnumerator();
                    while (iter.MoveNext())
                    {
                        var cate = iter.Current;
                        filters.Add(new ElementCategoryFilter(cate));
                    }
                }
                else
                {
                    for (int i = 0; i < categories.Count; i += 1)
                    {
                        var cate = (BuiltInCategory)categories[i];
                        if (cate != BuiltInCategory.INVALID)
                        {
                            filters.Add(new ElementCategoryFilter(cate));
                        }
                    }
                }
                dicLinkIdToElementIds = new Dictionary<string, HashSet<string>>();

                var linkIter = links.GetEnumerator();
                while (linkIter.MoveNext())
                {
                    var host = linkIter.Current;
                    linkId = RevitCommon.CurrentProjectId;
                    doc = _uidoc.Document;
                    if (host != null)
                    {
                        var link = host as RevitLinkInstance;
                        linkId = link.UniqueId;
                        doc = link.GetLinkDocument();
                    }
                    if (doc == null)
                    {
                        continue;
                    }
                    // A null project list lets every document through; otherwise a document is
                    // kept only when its key (current project id or link UniqueId) is in the list,
                    // unlike GetClashInProjects, which matches file paths.
                    if (projsName != null && !projsName.Contains(linkId))
                    {
                        continue;
                    }
                    var collector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
                    var filterOr = new LogicalOrFilter(filters);
                    var categoryCollector = collector.WherePasses(filterOr);
                    if (categoryCollector.GetElementCount() != 0)
                    {
                        // The per-document set is added at the end even when no element falls on a
                        // chosen level, so a document with elements in the chosen categories
                        // always gets a key and the method returns true.
                        var listIds = new HashSet<string>();
                        var list = categoryCollector.ToElements();
                        var fileIter = list.GetEnumerator();
                        while (fileIter.MoveNext())
                        {
                            var element = fileIter.Current;
                            Element host1 = element;
                            // Insulation and lining elements whose direct base type is
                            // InsulationLiningBase take their level from their host element, which
                            // is looked up in the same document.
                            if (element.GetType().BaseType == typeof(InsulationLiningBase))
                            {
                                var strip = element as InsulationLiningBase;
                                host1 = (doc.GetElement(strip.HostElementId));
                            }
                            Level level = null;
                            // A negative level id value means the element has no direct level;
                            // pipes and ducts then fall back to ReferenceLevel, and other elements
                            // fall back to the reference level parameter.
                            if (host1.LevelId.GetValue() < 0)
                            {
                                var mepCurve = host1 as MEPCurve;
                                if (mepCurve != null)
                                {
                                    level = mepCurve.ReferenceLevel;
                                }
                                else
                                {
                                    Parameter levelIdParam = host1.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                                    if (levelIdParam != null && levelIdParam.HasValue)
                                    {
                                        // Levels are looked up in the document that owns the
                                        // element, so a linked element's level id resolves in
                                        // its link document.
                                        level = doc.GetElement(levelIdParam.AsElementId()) as Level;
                                    }
                                }
                            }
                            else
                            {
                                level = doc.GetElement(host1.LevelId) as Level;
                            }
                            // Elements whose level cannot be resolved are left out rather than
                            // treated as matching.
                            if (level == null)
                            {
                                continue;
                            }
                            string levelName = level.Name;
                            // Levels are matched by name, so an element in a linked file on a
                            // level named like a level in the given list is included even though
                            // the level belongs to the link document.
                            if (levels.Contains(levelName))
                            {
                                // The element's own UniqueId is stored, not its host's, so
                                // insulation stays an entry of its own.
                                listIds.Add(element.UniqueId);
                            }
                        }
                        dicLinkIdToElementIds.Add(linkId, listIds);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (dicLinkIdToElementIds != null && dicLinkIdToElementIds.Count > 0);
        }

        #endregion

        #region Visible Action.

        /// <summary>
        /// Highlight selected objects.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static bool highlightObjects(UIDocument _uidoc, HashSet<long> objects)
        {
            // Unlike the other methods here, neither argument is checked for null before use.
            var doc = _uidoc.Document;
            var selection = _uidoc.Selection;

            List<ElementId> ids = new List<ElementId>();
            IEnumerator<long> iter = objects.GetEnumerator();
            if (iter.MoveNext())
            {
                do
                {
                    // Each value is cast to int before ElemId.Create, and ids that do not resolve
                    // in the current document are skipped.
                    ElementId tempId = ElemId.Create((int)iter.Current);
                    var elem = doc.GetElement(tempId);
                    if (elem != null)
                    {
                        ids.Add(elem.Id);
                    }
                } while (iter.MoveNext());
            }
            // The selection is replaced only when at least one id resolved; otherwise the current
            // selection is left as is and false is returned.
            if (ids.Count > 0)
            {
                selection.SetElementIds(ids);
                return true;
            }
            return false;
        }
        #endregion

        #region Get Filter Data.

        /// <summary>
        /// Get all available projects. No including element type project.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetProjectNames(UIDocument _uidoc)
        {
            Document doc = _uidoc.Document;
            Dictionary<string, string> projNames = new Dictionary<string, string>();
            try
            {
                Document linkDoc;
                string name = "";
                // An unsaved document has an empty PathName, so its title is used as the display
                // name.
                if (string.IsNullOrEmpty(doc.PathName))
                {
                    name = doc.Title;
                }
                else
                {
                    // The display name is the text after the last backslash, e.g. a path ending in
                    // "Models\Tower.rvt" gives "Tower.rvt"; with no backslash LastIndexOf gives -1
                    // and the whole path is kept.
                    name = doc.PathName.Substring(doc.PathName.LastIndexOf("\\") + 1);
                }
                // Keys are full paths, and GetClashInProjects matches selected keys against them,
                // while values are only for display.
                projNames.Add(doc.PathName, name);
                ElementClassFilter linkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                FilteredElementCollector links = new FilteredElementCollector(doc);
                links = links.WherePasses(linkFilter);
                foreach (Element l in links)
                {
                    linkDoc = (l as RevitLinkInstance).GetLinkDocument();
                    // Links that are not loaded, have no path, or repeat a path already added are
                    // skipped, so several instances of one file give a single entry.
                    if (linkDoc != null && !string.IsNullOrEmpty(linkDoc.PathName) && !projNames.ContainsKey(linkDoc.PathName))
                    {
                        name = linkDoc.PathName.Substring(linkDoc.PathName.LastIndexOf("\\") + 1);
                        projNames.Add(linkDoc.PathName, name);
                    }
                }
                return projNames;
            }
            catch(Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return projNames;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get projects <ProjGUID, PorjName>
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetProjectGUIDToNames(UIDocument _uidoc)
        {
            Document linkDoc;
            Document doc = _uidoc.Document;
            FilteredElementCollector links = null;
            RevitLinkInstance rlink = null;
            string name = "";
            string linkUniqueId = "";
            Dictionary<string, string> projNames = new Dictionary<string, string>();
            try
            {
                name = "";
                if (string.IsNullOrEmpty(doc.PathName))
                {
                    name = doc.Title;
                }
                else
                {
                    name = doc.PathName.Substring(doc.PathName.LastIndexOf("\\") + 1);
                }
                // Keys here are the same document keys the selection methods use: the current
                // project id for the open project and each link instance's UniqueId for linked
                // files.
                projNames.Add(RevitCommon.CurrentProjectId, name);
                ElementClassFilter linkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                links = new FilteredElementCollector(doc);
                links = links.WherePasses(linkFilter);
                foreach (var link in links)
                {
                    rlink = (link as RevitLinkInstance);
                    linkDoc = rlink.GetLinkDocument();
                    // Links that are not loaded or have no path are skipped, and each added entry
                    // is named after its file.
                    if (linkDoc != null && !string.IsNullOrEmpty(linkDoc.PathName) && !projNames.ContainsKey(linkDoc.PathName))
                    {
                        name = linkDoc.PathName.Substring(linkDoc.PathName.LastIndexOf("\\") + 1);
                        linkUniqueId = rlink.UniqueId;
                        projNames.Add(linkUniqueId, name);
                    }
                }
                return projNames;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return projNames;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Get document level names.
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <returns></returns>
        public static List<string> GetLevelNames(UIDocument _uidoc)
        {
            var doc = _uidoc.Document;
            var levelNames = new List<string>();
            // Levels are keyed by project elevation so the SortedList orders them from lowest to
            // highest.
            SortedList<double, string> dicLevels = new SortedList<double, string>();
            try
            {
                var updateLevels = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements().GetEnumerator();
                while (updateLevels.MoveNext())
                {
                    var level = updateLevels.Current as Level;
                    if (level != null)
                    {
                        try
                        {
                            // A second level at an elevation already present makes Add throw, and
                            // the empty catch drops it. For example, levels at 0, 3.5, 3.5 and 7
                            // keep only the first level at 3.5.
                            dicLevels.Add(level.ProjectElevation, level.Name);
                        }
                        catch (Exception) { }
                    }
                }
                var iter = dicLevels.Values.GetEnumerator();
                string levelName;
                while (iter.MoveNext())
                {
                    levelName = iter.Current;
                    levelNames.Add(levelName);
                }
                // Reversing puts the highest level first, so the example above gives the level at
                // 7, then 3.5, then 0.
                levelNames.Reverse();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Unlike GetProjectNames, a cancelled operation here returns null rather than
                // partial results.
                return null;
            }
            catch (Exception)
            {
                throw;
            }

            return levelNames;
        }

        /// <summary>
        /// Get categories and families
        /// </summary>
        /// <param name="_uidoc"></param>
        /// <returns>return a dictionary which contains discipline/TreeElement ( category / family)</returns>
        public static Dictionary<string, Dictionary<ClashDiscipline, List<TreeElement>>> GetCategoryAndFamilyData(UIDocument _uidoc)
        {
            string linkId = null;
            Document doc = null;
            FilteredElementCollector categoryCollector;
            Dictionary<string, Dictionary<ClashDiscipline, List<TreeElement>>> projCateData = null;

            if (_uidoc == null)
            {
                return null;
            }
            try
            {
                // These six disciplines are the only groups each project's families are sorted
                // into.
                HashSet<ClashDiscipline> disciplines = new HashSet<ClashDiscipline>();
                disciplines.Add(ClashDiscipline.Architectural);
                disciplines.Add(ClashDiscipline.Structural);
                disciplines.Add(ClashDiscipline.Ventilation);
                disciplines.Add(ClashDiscipline.Piping);
                disciplines.Add(ClashDiscipline.Electrical);
                disciplines.Add(ClashDiscipline.GenericModel);

                HashSet<BuiltInCategory> cateGories = null;
                Dictionary<ClashDiscipline, HashSet<BuiltInCategory>> disciplineCategories =
                    new Dictionary<ClashDiscipline, HashSet<BuiltInCategory>>();
                foreach (var discipline in disciplines)
                {
                    // The category set for each discipline is filled through the ref argument and
                    // stored against that discipline.
                    RevitCategory.GetCategorysSetByDiscipline(discipline, ref cateGories);
                    disciplineCategories.Add(discipline, cateGories);
                }

                ElementClassFilter linkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                var links = new FilteredElementCollector(_uidoc.Document).WherePasses(linkFilter).ToElements();
                // Null is inserted at index 0 so the current document is processed before the
                // links.
                links.Insert(0, null);

                IList<ElementFilter> filters = new List<ElementFilter>();
                List<BuiltInCategory>.Enumerator iter = CategoryManager.GetAllAvailableCategorys().GetEnumerator();
                while (iter.MoveNext())
                {
                    var cate = iter.Current;
                    filters.Add(new ElementCategoryFilter(cate));
                }

                var linkIter = links.GetEnumerator();
                while (linkIter.MoveNext())
                {
                    var host = linkIter.Current;
                    linkId = RevitCommon.CurrentProjectId;
                    doc = _uidoc.Document;
                    if (host != null)
                    {
                        var link = host as RevitLinkInstance;
                        linkId = link.UniqueId;
                        doc = link.GetLinkDocument();
                    }
                    if (doc == null)
                    {
                        continue;
                    }
                    // Element types are collected here rather than instances, so each entry in the
                    // tree is a family type of an available category.
                    categoryCollector = new FilteredElementCollector(doc).WhereElementIsElementType();
                    var filterOr = new LogicalOrFilter(filters);
                    categoryCollector = categoryCollector.WherePasses(filterOr);
                    if (categoryCollector.GetElementCount() != 0)
                    {
                        IList<Element> allCategorys = categoryCollector.ToElements();
                        int catNum = allCategorys.Count;
                        if (allCategorys != null && allCategorys.Count != 0)
                        {
                            // The result stays null when no document yields any type, so callers
                            // can receive null as well as an empty map.
                            if (projCateData == null)
                            {
                                projCateData = new Dictionary<string, Dictionary<ClashDiscipline, List<TreeElement>>>();
                            }
                            if (!projCateData.ContainsKey(linkId))
                            {
                                projCateData.Add(linkId, new Dictionary<ClashDiscipline, List<TreeElement>>());
                            }
                            var cateIter = allCategorys.GetEnumerator();
                            while (cateIter.MoveNext())
                            {
                                Element element = cateIter.Current;
                                Category cate = null;
                                // Three lookups must each succeed in turn: the category, the
                                // category's option value and the family's option value; failing
                                // any one skips the type.
                                bool isTrue = TreeOptionValue.GetCategoryId(element, ref cate);
                                if (!isTrue)
                                {
                                    continue;
                                }
                                BuiltInCategory cateInt = (BuiltInCategory)Welvidor.RevitAPI.Element.ElemId.GetCategoryValue(cate.Id);
                                OptionValue cateValue = null;
                                isTrue = TreeOptionValue.GetCategoryOptionValue(element, ref cateValue);
                                if (!isTrue)
                                {
                                    continue;
                                }
                                OptionValue fmlValue = null;
                                isTrue = TreeOptionValue.GetFamilyOptionValue(element, ref fmlValue, false);
                                if (!isTrue)
                                {
                                    continue;
                                }
                                // The exclusion test reads the category from element.Category,
                                // while the discipline grouping below uses the category returned
                                // by GetCategoryId.
                                BuiltInCategory catIntType = (BuiltInCategory)Welvidor.RevitAPI.Element.ElemId.GetCategoryValue(element.Category.Id);
                                // Pipe and duct accessory types from the named sizing-method
                                // families are left out; names must match exactly.
                                if (catIntType == BuiltInCategory.OST_PipeAccessory)
                                {
                                    FamilySymbol fmlSymType = element as FamilySymbol;
                                    if (fmlSymType != null && (fmlSymType.FamilyName == "BelviLix Heating Sizing Methods" || fmlSymType.FamilyName == "BelviLix Sprinkler Sizing Methods"))
                                    {
                                        continue;
                                    }
                                }
                                else if (catIntType == BuiltInCategory.OST_DuctAccessory)
                                {
                                    FamilySymbol fmlSymType = element as FamilySymbol;
                                    if (fmlSymType != null && fmlSymType.FamilyName == "BelviLix Duct Sizing Methods")
                                    {
                                        continue;
                                    }
                                }
                                // Builders-work opening types are excluded only when the element's
                                // runtime type is exactly FamilySymbol and RevitCommon recognises
                                // the type.
                                if (RevitCommon.IsMagiBuildersworkOpeningsCategroy(cateInt) && element.GetType() == typeof(FamilySymbol))
                                {
                                    FamilySymbol elemType = element as FamilySymbol;
                                    string isName = elemType.Name;
                                    if (elemType != null && RevitCommon.IsMagiBuildersworkOpeningsType(elemType))
                                    {
                                        continue;
                                    }
                                }

                                // One TreeElement carries both the category and family option
                                // values and is shared by every discipline list it is added to.
                                var family = new TreeElement();
                                family.m_optionValueList.Add(TreeOption.Category, cateValue);
                                family.m_optionValueList.Add(TreeOption.Family, fmlValue);
                                // Every discipline gets a list for this document, even if it stays
                                // empty; the TreeElement is added to each discipline whose
                                // category set contains the type's category, e.g. a category in
                                // both Architectural and Structural appears in both lists.
                                foreach (var discipline in disciplineCategories)
                                {
                                    if (!projCateData[linkId].ContainsKey(discipline.Key))
                                    {
                                        projCateData[linkId].Add(discipline.Key, new List<TreeElement>());
                                    }
                                    var disCates = discipline.Value;
                                    if (disCates.Contains(cateInt))
                                    {
                                        projCateData[linkId][discipline.Key].Add(family);
                                    }
                                }
                            }
                        }
                        continue;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return projCateData;
        }

        /// <summary>
        /// Same walk as GetCategoryAndFamilyData, but results are keyed by integer category with
        /// plain family value strings, without discipline grouping or the sizing-method exclusions.
        /// </summary>
        public static Dictionary<string, Dictionary<int, List<string>>> GetCategoryAndFamilyData2(Document doc)
        {
            string linkId = null;
            FilteredElementCollector categoryCollector;
            Dictionary<string, Dictionary<int, List<string>>> projCateData = null;

            if (doc == null)
            {
                return null;
            }
            try
            {
                ElementClassFilter linkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                var links = new FilteredElementCollector(doc).WherePasses(linkFilter).ToElements();
                links.Insert(0, null);

                IList<ElementFilter> filters = new List<ElementFilter>();
                List<BuiltInCategory>.Enumerator iter = CategoryManager.GetAllAvailableCategorys().GetEnumerator();
                while (iter.MoveNext())
                {
                    var cate = iter.Current;
                    filters.Add(new ElementCategoryFilter(cate));
                }

                var linkIter = links.GetEnumerator();
                while (linkIter.MoveNext())
                {
                    var host = linkIter.Current;
                    linkId = RevitCommon.CurrentProjectId;
                    Document linkDoc = doc;
                    if (host != null)
                    {
                        var link = host as RevitLinkInstance;
                        linkId = link.UniqueId;
                        linkDoc = link.GetLinkDocument();
                    }
                    if (linkDoc == null)
                    {
                        continue;
                    }
                    categoryCollector = new FilteredElementCollector(linkDoc).WhereElementIsElementType();
                    var filterOr = new LogicalOrFilter(filters);
                    categoryCollector = categoryCollector.WherePasses(filterOr);
                    if (categoryCollector.GetElementCount() != 0)
                    {
                        IList<Element> allCategorys = categoryCollector.ToElements();
                        int catNum = allCategorys.Count;
                        if (allCategorys != null && allCategorys.Count != 0)
                        {
                            if (projCateData == null)
                            {
                                projCateData = new Dictionary<string, Dictionary<int, List<string>>>();
                            }
                            if (!projCateData.ContainsKey(linkId))
                            {
                                projCateData.Add(linkId, new Dictionary<int, List<string>>());
                            }
                            var cateIter = allCategorys.GetEnumerator();
                            while (cateIter.MoveNext())
                            {
                                Element element = cateIter.Current;
                                Category cate = null;
                                bool isTrue = TreeOptionValue.GetCategoryId(element, ref cate);
                                if (!isTrue)
                                {
                                    continue;
                                }
                                BuiltInCategory cateInt = (BuiltInCategory)Welvidor.RevitAPI.Element.ElemId.GetCategoryValue(cate.Id);
                                OptionValue fmlValue = null;
                                isTrue = TreeOptionValue.GetFamilyOptionValue(element, ref fmlValue, false);
                                if (!isTrue)
                                {
                                    continue;
                                }
                                if (RevitCommon.IsMagiBuildersworkOpeningsCategroy(cateInt) && element.GetType() == typeof(FamilySymbol))
                                {
                                    FamilySymbol elemType = element as FamilySymbol;
                                    string isName = elemType.Name;
                                    if (elemType != null && RevitCommon.IsMagiBuildersworkOpeningsType(elemType))
                                    {
                                        continue;
                                    }
                                }

                                if (!projCateData[linkId].ContainsKey((int)cateInt))
                                {
                                    projCateData[linkId].Add((int)cateInt, new List<string>());
                                }
                                // Family values are appended without a duplicate check, so two
                                // types of one family in the same category can repeat the value.
                                projCateData[linkId][(int)cateInt].Add(fmlValue.m_value);
                            }
                        }
                        continue;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return projCateData;
        }

        /// <summary>
        /// Only Ventilation and Piping produce results; any other discipline skips every document
        /// and returns an empty dictionary, while a null UI document returns null.
        /// </summary>
        public static Dictionary<string, List<TreeElement>> GetMepSystems(UIDocument _uidoc, ClashDiscipline clashDiscipline)
        {
            string linkId = null;
            Document doc = null;
            var uniqueIds = new HashSet<string>();
            FilteredElementCollector systemCollector = null;
            Dictionary<string, List<TreeElement>> mepSystems = new Dictionary<string, List<TreeElement>>();

            if (_uidoc == null)
            {
                return null;
            }
            try
            {
                // Get links and document elements.
                ElementClassFilter linkFilter = new ElementClassFilter(typeof(RevitLinkInstance));
                var links = new FilteredElementCollector(_uidoc.Document).WherePasses(linkFilter).ToElements();
                links.Insert(0, null);

                var linkIter = links.GetEnumerator();
                while (linkIter.MoveNext())
                {
                    var host = linkIter.Current;
                    // The duplicate set is cleared for each document, so system names are
                    // deduplicated within a document but may repeat across the host and its links.
                    uniqueIds.Clear();
                    linkId = RevitCommon.CurrentProjectId;
                    doc = _uidoc.Document;
                    if (host != null)
                    {
                        var link = host as RevitLinkInstance;
                        linkId = link.UniqueId;
                        doc = link.GetLinkDocument();
                    }
                    if (doc == null)
                    {
                        continue;
                    }

                    systemCollector = new FilteredElementCollector(doc);
                    // Ventilation reads mechanical system types and Piping reads piping system
                    // types.
                    if (clashDiscipline == ClashDiscipline.Ventilation)
                    {
                        systemCollector.OfClass(typeof(MechanicalSystemType));
                    }
                    else if (clashDiscipline == ClashDiscipline.Piping)
                    {
                        systemCollector.OfClass(typeof(PipingSystemType));
                    }
                    else
                    {
                        continue;
                    }
                    if (systemCollector.GetElementCount() != 0)
                    {
                        IList<Element> mepSystemTypes = systemCollector.ToElements();
                        int num = mepSystemTypes.Count;
                        if (mepSystemTypes != null && mepSystemTypes.Count != 0)
                        {
                            // A document that has system types always gets a key, even if none of
                            // them produce an option value.
                            mepSystems.Add(linkId, new List<TreeElement>());
                            var systemIter = mepSystemTypes.GetEnumerator();
                            while (systemIter.MoveNext())
                            {
                                Element systemType = systemIter.Current;
                                OptionValue systemValue = null;
                                bool isTrue = TreeOptionValue.GetSystemOptionValue(systemType, ref systemValue);
                                if (!isTrue)
                                {
                                    continue;
                                }
                                // System types sharing the same option value are listed once per
                                // document.
                                if (uniqueIds.Contains(systemValue.m_value))
                                {
                                    continue;
                                }
                                uniqueIds.Add(systemValue.m_value);

                                var system = new TreeElement();
                                system.m_optionValueList.Add(TreeOption.System, systemValue);
                                mepSystems[linkId].Add(system);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return mepSystems;
        }


        /// <summary>
        /// Finds the insulation element attached to a pipe or duct element in the given list, or
        /// returns null.
        /// </summary>
        static Element GetInsulation(Element host, IList<Element> elementsInsul)
        {
            // Elements without a category cannot be classified and have no insulation by this
            // rule.
            var category = host.Category;
            if (category == null)
            {
                return null;
            }
            BuiltInCategory cateInt = (BuiltInCategory)category.Id.GetCategoryValue();
            switch (cateInt)
            {
                case BuiltInCategory.OST_PipeCurves:
                case BuiltInCategory.OST_PipeAccessory:
                case BuiltInCategory.OST_PipeFitting:
                case BuiltInCategory.OST_DuctCurves:
                case BuiltInCategory.OST_DuctAccessory:
                case BuiltInCategory.OST_DuctFitting:
                    {
                        // When the reference insulation thickness parameter is missing or has no
                        // value, the list is still searched.
                        Autodesk.Revit.DB.Parameter para = host.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS);
                        if (para != null && para.HasValue)
                        {
                            var thickness = para.AsDouble();
                            // A thickness below 1e-6 counts as uninsulated and ends the lookup
                            // without scanning the list.
                            if (thickness < 1e-6)
                            {
                                return null;
                            }
                        }
                        var iter = elementsInsul.GetEnumerator();
                        while (iter.MoveNext())
                        {
                            var child = iter.Current;
                            var insul = child as InsulationLiningBase;
                            // The first insulation with a positive id whose host id equals this
                            // element's id is returned; the scan is linear over the whole list.
                            if (insul != null && child.Id.GetValue() > 0 && host.Id == insul.HostElementId)
                            {
                                return child;
                            }
                        }
                        break;
                    }
                // Categories other than pipe and duct curves, fittings and accessories never have
                // insulation looked up.
                default:
                    return null;

            }
            return null;
        }

        #endregion
    }
}
