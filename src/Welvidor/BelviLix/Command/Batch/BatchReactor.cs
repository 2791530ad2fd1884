using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Command.Batch
{
    /// <summary>
    /// Listens to the trigger sources of the commands that run, and reacts to their OnBefore and
    /// OnAfter events. Each source object is subscribed once.
    /// </summary>
    public class BatchReactor
    {
        public static BatchReactor Default
        {
            get { return sm_default; }
        }

        /// <summary>
        /// Raised when a subscribed source reports a phase (true: after) of its work on a document.
        /// </summary>
        public event Action<Guid, bool, Document> Triggered;

        public void SubscribeTriggeringEvents(ITriggerEventSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (!m_subscribed.Add(source))
            {
                return;
            }
            Guid id = source.GlobalId;
            source.OnBefore += (sender, document) => Triggered?.Invoke(id, false, document);
            source.OnAfter += (sender, document) => Triggered?.Invoke(id, true, document);
        }

        private static readonly BatchReactor sm_default = new BatchReactor();

        private readonly HashSet<ITriggerEventSource> m_subscribed = new HashSet<ITriggerEventSource>();
    }
}
