using System;

namespace BelviLix.Interoperations.Commands
{
    /// <summary>
    /// Marks a command shared with Welvidor's other add-ins under a fixed id; the ribbon adds it once
    /// Revit has finished starting, unless a button for the id is already there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SharedCommandAttribute : Attribute
    {
        public SharedCommandAttribute(string id)
        {
            this.id = Guid.Parse(id);
        }

        public Guid id { get; }
    }
}
