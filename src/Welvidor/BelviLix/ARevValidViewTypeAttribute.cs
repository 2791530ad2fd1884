using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The view types a command runs in. A subclass that names its own replaces the inherited
    /// list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevValidViewTypeAttribute : Attribute
    {
        public ARevValidViewTypeAttribute(params ViewType[] viewTypes)
        {
            this.viewTypes = viewTypes ?? new ViewType[0];
        }

        public ViewType[] viewTypes { get; }
    }
}
