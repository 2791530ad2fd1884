using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// True when a command picks points on the active view's work plane, which is then set up
    /// when the view has none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevViewWorkPlaneAttribute : Attribute
    {
        public ARevViewWorkPlaneAttribute(bool demand)
        {
            this.demand = demand;
        }

        public bool demand { get; }
    }
}
