using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A family of a project item tree.
    /// </summary>
    public class CRevProjectFamilyItem : CRevProjectItem
    {
        public CRevProjectFamilyItem(string name, Family family) : base(name)
        {
            this.family = family;
        }

        public Family family { get; private set; }
    }
}
