// Revit's stand-in: the document and application events of Autodesk.Revit.DB.Events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    public partial class RevitAPIEventArgs : EventArgs
    {
        /// <summary>
        /// Always false in this stub, even for pre-events whose Cancel() sets the flag. In Revit,
        /// Cancellable is true for events that can be cancelled, such as DocumentSaving.
        /// </summary>
        public bool Cancellable => false;
        public bool IsCancelled() => m_cancelled;
        internal bool m_cancelled;
    }
    public partial class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        public RevitAPIPreDocEventArgs(Document document) { Document = document; }
        public Document Document { get; }
        public void Cancel() => m_cancelled = true;
    }
    public partial class RevitAPIPostDocEventArgs : RevitAPIEventArgs
    {
        public RevitAPIPostDocEventArgs(Document document) { Document = document; }
        public Document Document { get; }
        /// <summary>
        /// Fixed at Succeeded in this stub. Revit reports Failed or Cancelled when the action did
        /// not complete.
        /// </summary>
        public RevitAPIEventStatus Status => RevitAPIEventStatus.Succeeded;
    }
    public enum RevitAPIEventStatus { Failed = -1, Succeeded = 0, Cancelled = 1 }
    public partial class DocumentSavingEventArgs : RevitAPIPreDocEventArgs { public DocumentSavingEventArgs(Document d) : base(d) { } }
    public partial class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentSavingAsEventArgs(Document d, string path) : base(d) { PathName = path; }
        public string PathName { get; }
    }
    public partial class DocumentSavedEventArgs : RevitAPIPostDocEventArgs { public DocumentSavedEventArgs(Document d) : base(d) { } }
    public partial class DocumentClosingEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentClosingEventArgs(Document d) : base(d) { DocumentId = d.GetHashCode(); }
        public int DocumentId { get; }
    }
    public partial class DocumentClosedEventArgs : RevitAPIEventArgs
    {
        public DocumentClosedEventArgs(int documentId) { DocumentId = documentId; }
        public int DocumentId { get; }
        public RevitAPIEventStatus Status => RevitAPIEventStatus.Succeeded;
    }
    public partial class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs { public DocumentOpenedEventArgs(Document d) : base(d) { } }
    public partial class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs { public DocumentCreatedEventArgs(Document d) : base(d) { } }
    public partial class ApplicationInitializedEventArgs : RevitAPIEventArgs { }
    public partial class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly List<ElementId> m_added, m_modified, m_deleted;
        internal DocumentChangedEventArgs(Document document, string name, IEnumerable<long> added, IEnumerable<long> modified, IEnumerable<long> deleted)
        {
            m_document = document; m_name = name;
            m_added = added.Select(i => new ElementId(i)).ToList();
            m_modified = modified.Select(i => new ElementId(i)).ToList();
            m_deleted = deleted.Select(i => new ElementId(i)).ToList();
        }
        private readonly Document m_document; private readonly string m_name;
        public Document GetDocument() => m_document;
        public ICollection<ElementId> GetAddedElementIds() => m_added.ToList();
        public ICollection<ElementId> GetModifiedElementIds() => m_modified.ToList();
        public ICollection<ElementId> GetDeletedElementIds() => m_deleted.ToList();
        public ICollection<string> GetTransactionNames() => new List<string> { m_name };
    }
}
