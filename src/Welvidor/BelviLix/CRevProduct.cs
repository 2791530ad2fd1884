using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A product an add-product command installs: its family type in the project.
    /// </summary>
    public class CRevProduct : IDisposable
    {
        public CRevProduct(FamilySymbol familySymbol)
        {
            this.familySymbol = familySymbol;
        }

        public FamilySymbol familySymbol { get; set; }

        public BuiltInCategory category
        {
            get { return familySymbol?.Category?.BuiltInCategory ?? BuiltInCategory.INVALID; }
        }

        public CProductFamily createProductFamily()
        {
            return new CProductFamily(familySymbol);
        }

        public void Dispose()
        {
        }
    }
}
