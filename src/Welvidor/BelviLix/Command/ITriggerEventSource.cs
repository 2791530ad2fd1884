using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Command
{
    /// <summary>
    /// A command whose run other work can be triggered by: it raises OnBefore and OnAfter around
    /// its work on a document. GlobalId identifies the source and must stay stable.
    /// </summary>
    public interface ITriggerEventSource
    {
        Guid GlobalId { get; }

        event EventHandler<Document> OnBefore;

        event EventHandler<Document> OnAfter;
    }
}
