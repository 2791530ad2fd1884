using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Base of BelviLix's updaters: the updater's id under the add-in, its registration with
    /// Revit and its triggers. A derived updater names itself, gives its priority and does its
    /// work in Execute.
    /// </summary>
    internal abstract class CRevUpdater : IUpdater
    {
        /// <summary>
        /// The element changes that trigger an updater.
        /// </summary>
        [Flags]
        public enum CRevChangeTypeFlag
        {
            Addition = 1
        }

        protected CRevUpdater(AddInId addInId, Guid updaterGuid)
        {
            m_updaterId = new UpdaterId(addInId, updaterGuid);
        }

        /// <summary>
        /// Registers the updater with Revit; an updater already registered this session stays as
        /// it is.
        /// </summary>
        public virtual void registerUpdater()
        {
            if (!UpdaterRegistry.IsUpdaterRegistered(m_updaterId))
                UpdaterRegistry.RegisterUpdater(this);
        }

        /// <summary>
        /// Triggers the updater on the given changes of elements that pass the filter.
        /// </summary>
        protected void addTrigger(ElementFilter filter, CRevChangeTypeFlag changeTypes)
        {
            if ((changeTypes & CRevChangeTypeFlag.Addition) != 0)
                UpdaterRegistry.AddTrigger(m_updaterId, filter, Element.GetChangeTypeElementAddition());
        }

        public abstract void Execute(UpdaterData data);

        public abstract string GetUpdaterName();

        public abstract ChangePriority GetChangePriority();

        public UpdaterId GetUpdaterId()
        {
            return m_updaterId;
        }

        public string GetAdditionalInformation()
        {
            return GetUpdaterName();
        }

        private readonly UpdaterId m_updaterId;
    }
}
