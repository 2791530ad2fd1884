using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Whether a command needs the project's dataset before it runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevDatasetDemandAttribute : Attribute
    {
        public ARevDatasetDemandAttribute(bool demand)
        {
            this.demand = demand;
        }

        public bool demand { get; }
    }
}
