using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// True lets a command run in any view, whatever view types it names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevIgnoreViewCheckingAttribute : Attribute
    {
        public ARevIgnoreViewCheckingAttribute(bool ignore)
        {
            this.ignore = ignore;
        }

        public bool ignore { get; }
    }
}
