using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Interfaces
{
    /// <summary>
    /// What a command demands of its environment before it runs: the views it runs in, a dataset,
    /// and the content loaded for it.
    /// </summary>
    public interface IRevEnvironmentDemandProvider
    {
        /// <summary>True when the command runs in any view.</summary>
        bool ignoreViewChecking { get; }

        /// <summary>The view types the command runs in; empty when no type is named.</summary>
        ViewType[] validViewTypes { get; }

        bool datasetDemand { get; }

        /// <summary>True when the command needs a work plane in the active view.</summary>
        bool viewWorkPlane { get; }
    }
}
