// Revit's stand-in: dynamic model update of Autodesk.Revit.DB (IUpdater, UpdaterRegistry, UpdaterId, UpdaterData,
// ChangeType). Registered updaters run inside the committing transaction, as Revit runs them, on the elements that
// passed their triggers. The stand-in knows one change type: element addition.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.DB
{
    public interface IUpdater
    {
        void Execute(UpdaterData data);
        UpdaterId GetUpdaterId();
        ChangePriority GetChangePriority();
        string GetUpdaterName();
        string GetAdditionalInformation();
    }

    public enum ChangePriority { Annotations }

    public partial class UpdaterId
    {
        private readonly AddInId m_addInId;
        private readonly Guid m_guid;
        public UpdaterId(AddInId addInId, Guid guid) { m_addInId = addInId; m_guid = guid; }
        public AddInId GetAddInId() => m_addInId;
        public Guid GetGUID() => m_guid;
    }

    /// <summary>A kind of element change that triggers an updater; only addition here.</summary>
    public partial class ChangeType
    {
        internal ChangeType() { }
    }

    public partial class Element
    {
        public static ChangeType GetChangeTypeElementAddition() => new ChangeType();
    }

    public partial class UpdaterData
    {
        private readonly Document m_document;
        private readonly List<ElementId> m_added;
        internal UpdaterData(Document document, List<ElementId> added) { m_document = document; m_added = added; }
        public Document GetDocument() => m_document;
        /// <summary>The added elements that passed the updater's triggers.</summary>
        public ICollection<ElementId> GetAddedElementIds() => m_added.ToList();
    }

    public static partial class UpdaterRegistry
    {
        private static readonly Dictionary<Guid, IUpdater> sm_updaters = new Dictionary<Guid, IUpdater>();
        private static readonly Dictionary<Guid, List<ElementFilter>> sm_additionTriggers = new Dictionary<Guid, List<ElementFilter>>();

        public static void RegisterUpdater(IUpdater updater)
        {
            Guid id = updater.GetUpdaterId().GetGUID();
            if (sm_updaters.ContainsKey(id)) throw new Exceptions.ArgumentException("The updater " + updater.GetUpdaterName() + " is already registered.");
            sm_updaters[id] = updater;
            sm_additionTriggers[id] = new List<ElementFilter>();
        }
        public static bool IsUpdaterRegistered(UpdaterId id) => sm_updaters.ContainsKey(id.GetGUID());
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            if (!sm_updaters.ContainsKey(id.GetGUID())) throw new Exceptions.ArgumentException("The updater is not registered.");
            sm_additionTriggers[id.GetGUID()].Add(filter);
        }

        /// <summary>Runs each updater on the elements the open transaction added that pass one of its triggers.</summary>
        internal static void executeUpdaters(Document document)
        {
            foreach (KeyValuePair<Guid, IUpdater> updater in sm_updaters.ToList())
            {
                List<ElementId> added = document.m_added.Select(id => document.GetElement(new ElementId(id)))
                    .Where(e => e != null && sm_additionTriggers[updater.Key].Any(f => f.PassesFilter(e))).Select(e => e.Id).ToList();
                if (added.Count > 0) updater.Value.Execute(new UpdaterData(document, added));
            }
        }
    }
}
