using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The family a product is made of, for CFamilyCreator to bring into the project.
    /// </summary>
    public class CProductFamily : IDisposable
    {
        public CProductFamily(FamilySymbol familySymbol)
        {
            this.familySymbol = familySymbol;
        }

        public FamilySymbol familySymbol { get; }

        public void Dispose()
        {
        }
    }
}
