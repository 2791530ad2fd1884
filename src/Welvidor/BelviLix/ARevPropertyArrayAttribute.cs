using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The property arrays of the project that a command reads or edits.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevPropertyArrayAttribute : Attribute
    {
        public ARevPropertyArrayAttribute(params PropertyArrayId[] arrayIds)
        {
            this.arrayIds = arrayIds;
        }

        public PropertyArrayId[] arrayIds { get; }
    }
}
