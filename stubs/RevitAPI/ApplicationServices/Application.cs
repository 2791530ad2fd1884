// Revit's stand-in: the session of Autodesk.Revit.ApplicationServices. It opens model files, keeps the open
// documents and raises the document events.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, German, Spanish, French, Italian, Dutch, Chinese_Simplified, Chinese_Traditional, Japanese, Korean, Russian, Czech, Polish, Hungarian, Brazilian_Portuguese, English_GB }
    public enum ProductType { Unknown, Revit, MEP, Architecture, Structure, LT }

    public partial class Application
    {
        internal readonly List<Document> m_documents = new List<Document>();
        private readonly List<string> m_journal = new List<string>();
        /// <summary>
        /// A fixed version, unlike Revit, which reports the release actually running; VersionName,
        /// VersionBuild and SubVersionNumber are fixed the same way.
        /// </summary>
        public string VersionNumber => "2024";
        public string VersionName => "Autodesk Revit 2024";
        public string VersionBuild => "24.0.0.0";
        public string SubVersionNumber => "2024.0";
        public LanguageType Language => LanguageType.English_USA;
        public ProductType Product => ProductType.Revit;
        public string Username => Environment.UserName;
        public string SharedParametersFilename { get; set; } = "";
        /// <summary>
        /// Always true in this stub, whereas Revit reports false for an object that is no longer
        /// valid.
        /// </summary>
        public bool IsValidObject => true;
        public double ShortCurveTolerance => 0.00256;
        public double VertexTolerance => 0.0005;
        public DocumentSet Documents => new DocumentSet(m_documents);
        public IList<string> Journal => m_journal;

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        public Document OpenDocumentFile(string path)
        {
            Document doc = ModelFile.Load(this, path);
            m_documents.Add(doc);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(doc));
            return doc;
        }
        /// <summary>A new empty project with one level, a floor plan and Project Information; not Revit's template.</summary>
        public Document NewProjectDocument(string templateFileName)
        {
            Document doc = ModelFile.Parse(this, "{\"elements\":[{\"id\":1,\"class\":\"ProjectInfo\",\"name\":\"Project Information\"},{\"id\":2,\"class\":\"Level\",\"name\":\"Level 1\",\"props\":{\"elevation\":0.0}},{\"id\":3,\"class\":\"ViewPlan\",\"name\":\"Level 1\",\"level\":2,\"props\":{\"viewType\":\"FloorPlan\"}}]}");
            m_documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(doc));
            return doc;
        }
        /// <summary>
        /// Comments go to an in-memory list, read back through Journal, rather than to a journal
        /// file as in Revit; the optional time stamp is the local time prefixed to the comment.
        /// </summary>
        public void WriteJournalComment(string comment, bool timeStamp)
            => m_journal.Add(timeStamp ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + comment : comment);

        internal void raiseSaving(Document d, DocumentSavingEventArgs a) => DocumentSaving?.Invoke(this, a);
        internal void raiseSavingAs(Document d, DocumentSavingAsEventArgs a) => DocumentSavingAs?.Invoke(this, a);
        internal void raiseSaved(Document d) => DocumentSaved?.Invoke(this, new DocumentSavedEventArgs(d));
        internal void raiseChanged(DocumentChangedEventArgs a) => DocumentChanged?.Invoke(this, a);
        /// <summary>
        /// Public here, and the event is raised only when a caller invokes this, whereas Revit
        /// raises it by itself once start-up has finished.
        /// </summary>
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(this, new ApplicationInitializedEventArgs());
        internal bool closeDocument(Document doc)
        {
            var closing = new DocumentClosingEventArgs(doc);
            DocumentClosing?.Invoke(this, closing);
            if (closing.IsCancelled()) return false;
            m_documents.Remove(doc);
            DocumentClosed?.Invoke(this, new DocumentClosedEventArgs(closing.DocumentId));
            return true;
        }
    }

    /// <summary>The application as an add-in sees it during start-up; its events are the session's.</summary>
    public partial class ControlledApplication
    {
        internal readonly Application m_app;
        public ControlledApplication(Application app) { m_app = app; }
        public string VersionNumber => m_app.VersionNumber;
        public string VersionName => m_app.VersionName;
        public LanguageType Language => m_app.Language;
        public bool IsValidObject => true;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add => m_app.DocumentSaving += value; remove => m_app.DocumentSaving -= value; }
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs { add => m_app.DocumentSavingAs += value; remove => m_app.DocumentSavingAs -= value; }
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved { add => m_app.DocumentSaved += value; remove => m_app.DocumentSaved -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => m_app.DocumentClosing += value; remove => m_app.DocumentClosing -= value; }
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed { add => m_app.DocumentClosed += value; remove => m_app.DocumentClosed -= value; }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => m_app.DocumentOpened += value; remove => m_app.DocumentOpened -= value; }
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add => m_app.DocumentCreated += value; remove => m_app.DocumentCreated -= value; }
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => m_app.DocumentChanged += value; remove => m_app.DocumentChanged -= value; }
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized { add => m_app.ApplicationInitialized += value; remove => m_app.ApplicationInitialized -= value; }
        public void WriteJournalComment(string comment, bool timeStamp) => m_app.WriteJournalComment(comment, timeStamp);
    }
}
namespace Autodesk.Revit.DB
{
    public partial class DocumentSet : System.Collections.IEnumerable
    {
        private readonly List<Document> m_items;
        internal DocumentSet(IEnumerable<Document> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public System.Collections.IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public enum ExternalDBApplicationResult { Succeeded, Failed, Cancelled }
    public interface IExternalDBApplication
    {
        ExternalDBApplicationResult OnStartup(ApplicationServices.ControlledApplication application);
        ExternalDBApplicationResult OnShutdown(ApplicationServices.ControlledApplication application);
    }
}
