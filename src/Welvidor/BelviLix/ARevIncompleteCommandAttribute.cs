using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Marks a command still under development; the user is told so before it runs. The id keys
    /// the user's choice not to be told again.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ARevIncompleteCommandAttribute : Attribute
    {
        public ARevIncompleteCommandAttribute(int id)
        {
            this.id = id;
        }

        public int id { get; }
    }
}
