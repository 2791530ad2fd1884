// Revit's stand-in: the UI side of Autodesk.Revit.UI. The ribbon is recorded so the host can print and press
// it; picks come from the model file's queue (an empty queue answers as Esc); TaskDialog writes to the console
// and answers with its default button; external events run when the host lets the application idle.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }
    public partial class CategorySet { }

    public partial class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
        public IDictionary<string, string> JournalData { get; set; } = new Dictionary<string, string>();
        public View View => Application.ActiveUIDocument?.ActiveView;
    }


    public partial class UIApplication
    {
        internal static readonly List<(IExternalEventHandler handler, ExternalEvent ev)> sm_pending = new List<(IExternalEventHandler, ExternalEvent)>();
        private static Document sm_active;
        public UIApplication(Application application) { Application = application; }
        public Application Application { get; }
        public UIDocument ActiveUIDocument
        {
            get
            {
                if (sm_active != null && !Application.m_documents.Contains(sm_active)) sm_active = null;
                Document d = sm_active ?? Application.m_documents.LastOrDefault();
                return d == null ? null : new UIDocument(d);
            }
        }
        /// <summary>
        /// Always the empty GUID here, unlike Revit, which gives the id of the add-in now running.
        /// </summary>
        public AddInId ActiveAddInId => new AddInId(Guid.Empty);
        /// <summary>
        /// Zero here; Revit gives the handle of its main window.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;
        public bool IsValidObject => true;
        // Idling is the session's: each UIApplication of the application raises it to all.
        public event EventHandler<IdlingEventArgs> Idling { add => Application.m_idling += value; remove => Application.m_idling -= value; }
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public UIDocument OpenAndActivateDocument(string path)
        {
            Document d = Application.m_documents.FirstOrDefault(x => x.PathName == System.IO.Path.GetFullPath(path)) ?? Application.OpenDocumentFile(path);
            sm_active = d;
            return new UIDocument(d);
        }
        /// <summary>Makes an open document the active one; stand-in host side.</summary>
        public void Activate(Document document) => sm_active = document;
        /// <summary>
        /// Only prints the command name; Revit queues the command to run after the current external
        /// command returns.
        /// </summary>
        public void PostCommand(RevitCommandId commandId) => Console.WriteLine("Revit command posted: " + commandId.Name);
        /// <summary>
        /// Always true here, unlike Revit, which answers false when the command can't be posted
        /// now.
        /// </summary>
        public bool CanPostCommand(RevitCommandId commandId) => true;
        /// <summary>Lets the application idle, as the host does between commands: raises Idling and runs the raised external events.</summary>
        public void RaiseIdling()
        {
            Application.m_idling?.Invoke(this, new IdlingEventArgs());
            var pending = sm_pending.ToList();
            sm_pending.Clear();
            foreach (var p in pending) p.handler.Execute(this);
        }
        internal void raiseViewActivated(View previous, View current) => ViewActivated?.Invoke(this, new ViewActivatedEventArgs(previous, current));
        public Rectangle DrawingAreaExtents => new Rectangle(0, 0, 1920, 1080);
    }

    public partial class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; } public int Top { get; } public int Right { get; } public int Bottom { get; }
    }

    public partial class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> m_tabs = new Dictionary<string, List<RibbonPanel>>
        {
            // Revit's own tabs that add-ins may add panels to.
            ["Add-Ins"] = new List<RibbonPanel>(), ["Modify"] = new List<RibbonPanel>()
        };
        private readonly List<string> m_tabOrder = new List<string> { "Add-Ins", "Modify" };
        public UIControlledApplication(Application application)
        {
            ControlledApplication = new ControlledApplication(application);
            m_uiApp = new UIApplication(application);
        }
        private readonly UIApplication m_uiApp;
        public ControlledApplication ControlledApplication { get; }
        public AddInId ActiveAddInId => new AddInId(Guid.Empty);
        public IntPtr MainWindowHandle => IntPtr.Zero;
        public bool IsLateAddinLoading => false;
        public event EventHandler<IdlingEventArgs> Idling { add => m_uiApp.Idling += value; remove => m_uiApp.Idling -= value; }
        public event EventHandler<ViewActivatedEventArgs> ViewActivated { add => m_uiApp.ViewActivated += value; remove => m_uiApp.ViewActivated -= value; }
        /// <summary>The UI application the host runs commands through; stand-in host side.</summary>
        public UIApplication UIApplication => m_uiApp;

        public void CreateRibbonTab(string tabName)
        {
            if (m_tabs.ContainsKey(tabName)) throw new Exceptions.ArgumentException("A tab named " + tabName + " already exists.");
            m_tabs[tabName] = new List<RibbonPanel>();
            m_tabOrder.Add(tabName);
        }
        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("Add-Ins", panelName);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!m_tabs.TryGetValue(tabName, out List<RibbonPanel> panels)) throw new Exceptions.ArgumentException("No tab named " + tabName + ".");
            if (panels.Any(p => p.Name == panelName)) throw new Exceptions.ArgumentException("The tab already has a panel named " + panelName + ".");
            RibbonPanel panel = new RibbonPanel(panelName, tabName);
            panels.Add(panel);
            return panel;
        }
        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels("Add-Ins");
        public List<RibbonPanel> GetRibbonPanels(string tabName) => m_tabs.TryGetValue(tabName, out var p) ? p.ToList() : throw new Exceptions.ArgumentException("No tab named " + tabName + ".");
        /// <summary>The recorded tabs in the order they were made; stand-in host side.</summary>
        public IList<string> GetRibbonTabs() => m_tabOrder.ToList();
    }

    public partial class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public UIApplication Application => new UIApplication(Document.Application);
        public Selection.Selection Selection => new Selection.Selection(Document);
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                View previous = Document.ActiveView;
                Document.m_activeViewId = value.Id;
                new UIApplication(Document.Application).raiseViewActivated(previous, value);
            }
        }
        public View ActiveGraphicalView => Document.ActiveView;
        public bool IsValidObject => Document.IsValidObject;
        /// <summary>
        /// Redraw and show-elements do nothing here; Revit redraws the view or zooms to the
        /// elements.
        /// </summary>
        public void RefreshActiveView() { }
        public void ShowElements(ICollection<ElementId> ids) { }
        public void ShowElements(ElementId id) { }
        /// <summary>
        /// Switches the view at once here, unlike Revit, which makes the change only after the
        /// running command returns.
        /// </summary>
        public void RequestViewChange(View view) => ActiveView = view;
        /// <summary>
        /// Only the active view is listed here; Revit lists every open view.
        /// </summary>
        public IList<UIView> GetOpenUIViews() => new List<UIView> { new UIView(Document.ActiveView) };
        public bool SaveAndClose() { if (Document.PathName != "") Document.Save(); return Document.Close(false); }
    }

    public partial class UIView
    {
        internal UIView(View view) { ViewId = view?.Id ?? ElementId.InvalidElementId; }
        public ElementId ViewId { get; }
        /// <summary>
        /// Zoom calls do nothing and the corners and window are fixed here, whereas Revit reads and
        /// changes the view's real zoom.
        /// </summary>
        public void ZoomToFit() { }
        public void ZoomAndCenterRectangle(XYZ a, XYZ b) { }
        public IList<XYZ> GetZoomCorners() => new List<XYZ> { new XYZ(-100, -100, 0), new XYZ(100, 100, 0) };
        public Rectangle GetWindowRectangle() => new Rectangle(0, 0, 1920, 1080);
    }

    public enum PostableCommand { Default = 0, TypeProperties, Properties, SaveAs, ExportIFC, Duct, Pipe, CableTray, Conduit, Wire, ProjectUnits, Grid, ManageMonitors }

    public partial class RevitCommandId
    {
        private RevitCommandId(string name, int id) { Name = name; Id = id; }
        public string Name { get; }
        public int Id { get; }
        public bool HasBinding => false;
        public bool CanHaveBinding => true;
        public static RevitCommandId LookupPostableCommandId(PostableCommand command) => new RevitCommandId("ID_" + command.ToString().ToUpperInvariant(), (int)command);
        /// <summary>
        /// Any name gives a command id here, with Id from the name's hash; Revit gives null for a
        /// name it does not know.
        /// </summary>
        public static RevitCommandId LookupCommandId(string name) => new RevitCommandId(name, name.GetHashCode());
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }
    public partial class ExternalEvent : IDisposable
    {
        private readonly IExternalEventHandler m_handler;
        private ExternalEvent(IExternalEventHandler handler) { m_handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public bool IsPending => UIApplication.sm_pending.Any(p => p.ev == this);
        public ExternalEventRequest Raise()
        {
            if (IsPending) return ExternalEventRequest.Pending;
            UIApplication.sm_pending.Add((m_handler, this));
            return ExternalEventRequest.Accepted;
        }
        public void Dispose() => UIApplication.sm_pending.RemoveAll(p => p.ev == this);
    }
}

namespace Autodesk.Revit.DB
{
    public partial class AddInId
    {
        public AddInId(Guid guid) { m_guid = guid; }
        private readonly Guid m_guid;
        public Guid GetGUID() => m_guid;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class IdlingEventArgs : EventArgs
    {
        /// <summary>
        /// Does nothing here; in Revit it makes Idling be raised again without waiting for user
        /// activity.
        /// </summary>
        public void SetRaiseWithoutDelay() { }
    }
    public partial class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(View previous, View current) { PreviousActiveView = previous; CurrentActiveView = current; Document = current?.Document; }
        public View PreviousActiveView { get; }
        public View CurrentActiveView { get; }
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }
    public enum PickBoxStyle { Crossing, Enclosing, Directional }
    [Flags] public enum ObjectSnapTypes { None = 0, Endpoints = 1, Midpoints = 2, Nearest = 4, WorkPlaneGrid = 8, Intersections = 16, Centers = 32, Perpendicular = 64, Tangents = 128, Quadrants = 256, Points = 512, CodeSpace = 1024 }
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }
    public partial class PickedBox
    {
        internal PickedBox(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; }
        public XYZ Max { get; }
    }

    public partial class Selection
    {
        private readonly Document m_doc;
        internal Selection(Document doc) { m_doc = doc; }
        public ICollection<ElementId> GetElementIds() => m_doc.m_selection.ToList();
        public void SetElementIds(ICollection<ElementId> ids) { m_doc.m_selection.Clear(); m_doc.m_selection.AddRange(ids.Where(i => m_doc.GetElement(i) != null)); }
        public IList<Reference> GetReferences() => m_doc.m_selection.Select(i => new Reference(m_doc.GetElement(i))).ToList();

        private ModelFile.Pick next()
        {
            if (m_doc.m_picks.Count == 0) throw new Exceptions.OperationCanceledException();
            return m_doc.m_picks.Dequeue();
        }
        private bool allowed(Element e, ISelectionFilter filter) => e != null && (filter == null || filter.AllowElement(e));

        public Reference PickObject(ObjectType type) => PickObject(type, null, "");
        public Reference PickObject(ObjectType type, string prompt) => PickObject(type, null, prompt);
        public Reference PickObject(ObjectType type, ISelectionFilter filter) => PickObject(type, filter, "");
        /// <summary>
        /// The object type and prompt are ignored here; Revit uses the type to decide what can be
        /// picked and shows the prompt in the status bar.
        /// </summary>
        public Reference PickObject(ObjectType type, ISelectionFilter filter, string prompt)
        {
            // A pick the filter refuses is ignored, as Revit ignores a click on an element it can't pick.
            while (true)
            {
                ModelFile.Pick p = next();
                Element e = p.Elements.Select(m_doc.GetElement).FirstOrDefault(x => allowed(x, filter));
                if (e != null) return new Reference(e) { GlobalPoint = p.Point ?? pointOf(e) };
            }
        }
        public IList<Reference> PickObjects(ObjectType type) => PickObjects(type, null, "");
        public IList<Reference> PickObjects(ObjectType type, string prompt) => PickObjects(type, null, prompt);
        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter) => PickObjects(type, filter, "");
        /// <summary>
        /// One queued pick supplies every element at once and each point is the element's location;
        /// Revit lets the user pick several until Finish, at the clicked points.
        /// </summary>
        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter, string prompt)
            => next().Elements.Select(m_doc.GetElement).Where(e => allowed(e, filter)).Select(e => new Reference(e) { GlobalPoint = pointOf(e) }).ToList();
        /// <summary>
        /// The preselected references are ignored here; Revit starts the pick with them selected.
        /// </summary>
        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter, string prompt, IList<Reference> preSelected) => PickObjects(type, filter, prompt);
        public IList<Element> PickElementsByRectangle() => PickElementsByRectangle(null, "");
        public IList<Element> PickElementsByRectangle(string prompt) => PickElementsByRectangle(null, prompt);
        public IList<Element> PickElementsByRectangle(ISelectionFilter filter) => PickElementsByRectangle(filter, "");
        public IList<Element> PickElementsByRectangle(ISelectionFilter filter, string prompt)
        {
            ModelFile.Pick p = next();
            IEnumerable<Element> picked = p.Box != null
                ? new FilteredElementCollector(m_doc).WherePasses(new BoundingBoxIntersectsFilter(new Outline(p.Box[0], p.Box[1]))).Where(e => !(e is View))
                : p.Elements.Select(m_doc.GetElement);
            return picked.Where(e => allowed(e, filter)).ToList();
        }
        public XYZ PickPoint() => PickPoint("");
        public XYZ PickPoint(string prompt) => PickPoint(ObjectSnapTypes.None, prompt);
        public XYZ PickPoint(ObjectSnapTypes snap) => PickPoint(snap, "");
        /// <summary>
        /// The snap types are ignored here; Revit snaps the picked point to them.
        /// </summary>
        public XYZ PickPoint(ObjectSnapTypes snap, string prompt)
        {
            ModelFile.Pick p = next();
            return p.Point ?? (p.Elements.Count > 0 ? pointOf(m_doc.GetElement(p.Elements[0])) : throw new Exceptions.OperationCanceledException());
        }
        public PickedBox PickBox(PickBoxStyle style) => PickBox(style, "");
        public PickedBox PickBox(PickBoxStyle style, string prompt)
        {
            ModelFile.Pick p = next();
            if (p.Box == null) throw new Exceptions.OperationCanceledException();
            return new PickedBox(p.Box[0], p.Box[1]);
        }
        private static XYZ pointOf(Element e)
            => e.Location is LocationPoint lp ? lp.Point : e.Location is LocationCurve lc ? lc.Curve.Evaluate(0.5, true) : XYZ.Zero;
    }
}
