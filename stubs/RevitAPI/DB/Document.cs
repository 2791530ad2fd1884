// Revit's stand-in: the document of Autodesk.Revit.DB, an in-memory set of elements that loads from and
// saves to the plain JSON model file the README describes; transactions commit and roll back.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        internal readonly SortedDictionary<long, Element> m_elements = new SortedDictionary<long, Element>();
        internal long m_nextId = 1;
        internal Transaction m_transaction;
        internal TransactionGroup m_group;
        internal readonly List<SubTransaction> m_subs = new List<SubTransaction>();
        // Ids added, modified and deleted by the open transaction, for DocumentChanged.
        internal readonly HashSet<long> m_added = new HashSet<long>(), m_modified = new HashSet<long>(), m_deleted = new HashSet<long>();
        internal readonly Queue<ModelFile.Pick> m_picks = new Queue<ModelFile.Pick>();
        internal readonly List<ElementId> m_selection = new List<ElementId>();
        internal ElementId m_activeViewId = ElementId.InvalidElementId;

        internal Document(Application app) { Application = app; }

        public Application Application { get; }
        public string Title { get; internal set; } = "Project1";
        public string PathName { get; internal set; } = "";
        public bool IsFamilyDocument { get; internal set; }
        public bool IsModifiable => m_transaction != null || m_subs.Count > 0;
        /// <summary>
        /// IsReadOnly is always false in this stub, while Revit reports true for a document opened
        /// read-only.
        /// </summary>
        public bool IsReadOnly => false;
        public bool IsModified { get; internal set; }
        public bool IsLinked { get; internal set; }
        /// <summary>
        /// IsWorkshared is always false here, while Revit reports true for a workshared model.
        /// </summary>
        public bool IsWorkshared => false;
        public bool IsValidObject => Application != null && Application.m_documents.Contains(this);
        public Settings Settings { get; } = new Settings();
        public Creation.Document Create => new Creation.Document(this);
        public Creation.FamilyItemFactory FamilyCreate => new Creation.FamilyItemFactory(this);
        public ProjectInfo ProjectInformation => m_elements.Values.OfType<ProjectInfo>().FirstOrDefault();
        public View ActiveView => GetElement(m_activeViewId) as View;
        public Family OwnerFamily => IsFamilyDocument ? m_elements.Values.OfType<Family>().FirstOrDefault() : null;
        public PhaseArray Phases => new PhaseArray(m_elements.Values.OfType<Phase>());

        public Element GetElement(ElementId id) => id != null && m_elements.TryGetValue(id.Value, out Element e) ? e : null;
        public Element GetElement(string uniqueId) => m_elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId id) => Delete(new List<ElementId> { id });
        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            checkModifiable();
            List<ElementId> deleted = new List<ElementId>();
            foreach (ElementId id in ids.ToList())
            {
                Element e = GetElement(id);
                if (e == null) throw new Exceptions.ArgumentException("The element " + id + " does not exist in the document.");
                // Elements hosted by or owned by the deleted one go with it, as in Revit.
                List<ElementId> dependents = e.GetDependentElements(null).ToList();
                if (e is MEPCurve || e is FamilyInstance) (e as MEPCurve)?.disconnectAll();
                (e as FamilyInstance)?.disconnectAll();
                m_elements.Remove(id.Value);
                if (!m_added.Remove(id.Value)) m_deleted.Add(id.Value);
                m_modified.Remove(id.Value);
                m_selection.Remove(id);
                deleted.Add(id);
                foreach (ElementId d in dependents) if (m_elements.ContainsKey(d.Value)) deleted.AddRange(Delete(d));
            }
            return deleted;
        }

        /// <summary>Opens the family as a family document of its own, holding the family and copies of its types.</summary>
        public Document EditFamily(Family family)
        {
            if (IsModifiable) throw new Exceptions.InvalidOperationException("EditFamily can't be called inside a transaction.");
            Document fdoc = new Document(Application) { Title = family.Name, IsFamilyDocument = true };
            Family owner = new Family { m_category = family.m_category };
            fdoc.addElement(owner, family.Name);
            foreach (ElementId id in family.GetFamilySymbolIds())
            {
                FamilySymbol s = (FamilySymbol)GetElement(id);
                FamilySymbol copy = new FamilySymbol { m_category = s.m_category };
                copy.m_props["family"] = owner.Id.Value;
                fdoc.addElement(copy, s.Name);
            }
            Application.m_documents.Add(fdoc);
            return fdoc;
        }

        /// <summary>
        /// Regenerate does nothing in this stub, while Revit recomputes the model's geometry and
        /// dependent values. AutoJoinElements does nothing here either, while Revit joins the
        /// elements that should be joined.
        /// </summary>
        public void Regenerate() { }
        public void AutoJoinElements() { }

        public bool Save() => Save(new SaveOptions());
        public bool Save(SaveOptions options)
        {
            if (string.IsNullOrEmpty(PathName)) throw new Exceptions.InvalidOperationException("The document has never been saved: use SaveAs.");
            Application.raiseSaving(this, new DocumentSavingEventArgs(this));
            ModelFile.Save(this, PathName);
            IsModified = false;
            Application.raiseSaved(this);
            return true;
        }
        public void SaveAs(string path) => SaveAs(path, new SaveAsOptions());
        /// <summary>
        /// The options are ignored, so an existing file is always overwritten, whereas Revit throws
        /// when the file exists and OverwriteExistingFile is false.
        /// </summary>
        public void SaveAs(string path, SaveAsOptions options)
        {
            Application.raiseSavingAs(this, new DocumentSavingAsEventArgs(this, path));
            ModelFile.Save(this, path);
            PathName = path;
            Title = System.IO.Path.GetFileNameWithoutExtension(path);
            IsModified = false;
            Application.raiseSaved(this);
        }
        public bool Close() => Close(false);
        public bool Close(bool saveModified)
        {
            if (IsModifiable) throw new Exceptions.InvalidOperationException("The document has an open transaction.");
            if (saveModified && IsModified && PathName != "") Save();
            return Application.closeDocument(this);
        }
        public void Dispose() { }
        public override string ToString() => Title;

        internal void checkModifiable()
        {
            if (!IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
        }
        internal void markModified(Element e)
        {
            if (e == null || !m_elements.ContainsKey(e.Id.Value)) return;
            if (!m_added.Contains(e.Id.Value)) m_modified.Add(e.Id.Value);
            IsModified = true;
        }

        /// <summary>Adds an element made in memory with a new id, as the creation methods do.</summary>
        public T AddElement<T>(T e, string name) where T : Element { addElement(e, name); return e; }
        internal void addElement(Element e, string name, long id = 0)
        {
            if (id <= 0) id = m_nextId;
            m_nextId = Math.Max(m_nextId, id + 1);
            e.Id = new ElementId(id);
            e.UniqueId = e.UniqueId ?? Guid.NewGuid().ToString() + "-" + id.ToString("x8");
            e.Document = this;
            e.setNameQuiet(name ?? "");
            if (e.Location != null) e.Location.Owner = e;
            m_elements[id] = e;
            if (IsModifiable) { m_added.Add(id); IsModified = true; }
        }

        // Snapshots for rollback: the element set and each element's own state.
        internal Dictionary<long, (Element element, object state)> snapshot()
            => m_elements.ToDictionary(kv => kv.Key, kv => (kv.Value, kv.Value.captureState()));
        internal void restore(Dictionary<long, (Element element, object state)> snap)
        {
            m_elements.Clear();
            foreach (var kv in snap)
            {
                m_elements[kv.Key] = kv.Value.element;
                kv.Value.element.restoreState(kv.Value.state);
            }
            m_selection.RemoveAll(id => !m_elements.ContainsKey(id.Value));
        }
    }

    public partial class SaveOptions { public bool Compact { get; set; } }
    public partial class SaveAsOptions { public bool OverwriteExistingFile { get; set; } public int MaximumBackups { get; set; } }

    public interface IFailuresPreprocessor { FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor); }
    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }
    public partial class FailuresAccessor
    {
        /// <summary>
        /// No failure is ever reported in this stub, while Revit lists the warnings and errors the
        /// transaction raised.
        /// </summary>
        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>();
        public void DeleteAllWarnings() { }
        public void DeleteWarning(FailureMessageAccessor failure) { }
    }
    public partial class FailureMessageAccessor
    {
        public FailureSeverity GetSeverity() => FailureSeverity.Warning;
        public string GetDescriptionText() => "";
    }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }
    public partial class FailureHandlingOptions
    {
        internal IFailuresPreprocessor m_preprocessor;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor p) { m_preprocessor = p; return this; }
        /// <summary>
        /// Both setters ignore their argument here, while Revit stores the choice in the options.
        /// </summary>
        public FailureHandlingOptions SetClearAfterRollback(bool clear) => this;
        public FailureHandlingOptions SetForcedModalHandling(bool modal) => this;
    }

    public partial class Transaction : IDisposable
    {
        private readonly Document m_doc;
        private Dictionary<long, (Element, object)> m_snapshot;
        private FailureHandlingOptions m_options = new FailureHandlingOptions();
        public Transaction(Document document) : this(document, "") { }
        public Transaction(Document document, string name) { m_doc = document; Name = name; }
        public string Name { get; private set; }
        public void SetName(string name) => Name = name;
        public string GetName() => Name;
        public TransactionStatus GetStatus() => m_status;
        private TransactionStatus m_status = TransactionStatus.Uninitialized;
        public bool HasStarted() => m_status == TransactionStatus.Started;
        public bool HasEnded() => m_status == TransactionStatus.Committed || m_status == TransactionStatus.RolledBack;
        public bool IsValidObject => true;
        public FailureHandlingOptions GetFailureHandlingOptions() => m_options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => m_options = options;
        public TransactionStatus Start(string name) { Name = name; return Start(); }
        public TransactionStatus Start()
        {
            if (m_doc.m_transaction != null) throw new Exceptions.InvalidOperationException("The document already has an open transaction.");
            if (string.IsNullOrEmpty(Name)) throw new Exceptions.InvalidOperationException("A transaction needs a name.");
            m_snapshot = m_doc.snapshot();
            m_doc.m_added.Clear(); m_doc.m_modified.Clear(); m_doc.m_deleted.Clear();
            m_doc.m_transaction = this;
            return m_status = TransactionStatus.Started;
        }
        public TransactionStatus Commit()
        {
            if (m_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            UpdaterRegistry.executeUpdaters(m_doc);
            m_doc.m_transaction = null;
            m_status = TransactionStatus.Committed;
            var args = new DocumentChangedEventArgs(m_doc, Name, m_doc.m_added, m_doc.m_modified, m_doc.m_deleted);
            m_doc.m_added.Clear(); m_doc.m_modified.Clear(); m_doc.m_deleted.Clear();
            if (m_doc.m_group != null) m_doc.m_group.m_changes.Add(args);
            else m_doc.Application.raiseChanged(args);
            return m_status;
        }
        public TransactionStatus RollBack()
        {
            if (m_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            m_doc.restore(m_snapshot);
            m_doc.m_added.Clear(); m_doc.m_modified.Clear(); m_doc.m_deleted.Clear();
            m_doc.m_transaction = null;
            return m_status = TransactionStatus.RolledBack;
        }
        public void Dispose()
        {
            if (m_status == TransactionStatus.Started) RollBack();
        }
    }

    public partial class SubTransaction : IDisposable
    {
        private readonly Document m_doc;
        private Dictionary<long, (Element, object)> m_snapshot;
        private TransactionStatus m_status = TransactionStatus.Uninitialized;
        public SubTransaction(Document document) { m_doc = document; }
        public TransactionStatus Start()
        {
            if (m_doc.m_transaction == null) throw new Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            m_snapshot = m_doc.snapshot();
            m_doc.m_subs.Add(this);
            return m_status = TransactionStatus.Started;
        }
        /// <summary>
        /// Commit and RollBack do not check that the sub-transaction was started, whereas Revit
        /// throws when it was not.
        /// </summary>
        public TransactionStatus Commit() { m_doc.m_subs.Remove(this); return m_status = TransactionStatus.Committed; }
        public TransactionStatus RollBack()
        {
            m_doc.restore(m_snapshot);
            m_doc.m_subs.Remove(this);
            return m_status = TransactionStatus.RolledBack;
        }
        public TransactionStatus GetStatus() => m_status;
        public bool HasStarted() => m_status == TransactionStatus.Started;
        public bool HasEnded() => m_status == TransactionStatus.Committed || m_status == TransactionStatus.RolledBack;
        public void Dispose() { if (m_status == TransactionStatus.Started) RollBack(); }
    }

    public partial class TransactionGroup : IDisposable
    {
        private readonly Document m_doc;
        private Dictionary<long, (Element, object)> m_snapshot;
        private TransactionStatus m_status = TransactionStatus.Uninitialized;
        internal readonly List<DocumentChangedEventArgs> m_changes = new List<DocumentChangedEventArgs>();
        public TransactionGroup(Document document) : this(document, "") { }
        public TransactionGroup(Document document, string name) { m_doc = document; Name = name; }
        public string Name { get; }
        public TransactionStatus Start()
        {
            // An open group blocks a second one in this stub, while Revit allows transaction
            // groups to be nested.
            if (m_doc.m_group != null || m_doc.m_transaction != null) throw new Exceptions.InvalidOperationException("A transaction or group is already open.");
            m_snapshot = m_doc.snapshot();
            m_doc.m_group = this;
            return m_status = TransactionStatus.Started;
        }
        /// <summary>
        /// The name is ignored here, while Revit gives the group that name.
        /// </summary>
        public TransactionStatus Start(string name) => Start();
        public TransactionStatus Commit() => end(TransactionStatus.Committed);
        /// <summary>
        /// Assimilate does the same as Commit in this stub, while Revit merges the group's
        /// transactions into one undo step, which Commit does not.
        /// </summary>
        public TransactionStatus Assimilate() => end(TransactionStatus.Committed);
        public TransactionStatus RollBack()
        {
            m_doc.restore(m_snapshot);
            m_changes.Clear();
            return end(TransactionStatus.RolledBack);
        }
        private TransactionStatus end(TransactionStatus status)
        {
            m_doc.m_group = null;
            foreach (var c in m_changes) m_doc.Application.raiseChanged(c);
            m_changes.Clear();
            return m_status = status;
        }
        public TransactionStatus GetStatus() => m_status;
        public bool HasStarted() => m_status == TransactionStatus.Started;
        public bool HasEnded() => m_status == TransactionStatus.Committed || m_status == TransactionStatus.RolledBack;
        public void Dispose() { if (m_status == TransactionStatus.Started) RollBack(); }
    }
}
namespace Autodesk.Revit.Exceptions
{
    public partial class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException() : base("Attempt to modify the model outside of transaction.") { }
    }
}
