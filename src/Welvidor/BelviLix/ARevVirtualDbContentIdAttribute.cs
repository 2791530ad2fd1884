using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The content of the virtual database that a command works on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevVirtualDbContentIdAttribute : Attribute
    {
        public ARevVirtualDbContentIdAttribute(params VirtualDataContentId[] contentIds)
        {
            this.contentIds = contentIds;
        }

        public VirtualDataContentId[] contentIds { get; }
    }
}
