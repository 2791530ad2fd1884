using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Brings a product's family into the project, in the transaction open on it.
    /// </summary>
    public class CFamilyCreator
    {
        /// <summary>
        /// The product family's type, made ready to place.
        /// </summary>
        public FamilySymbol CreateFamily(CProductFamily productFamily, Transaction transaction)
        {
            FamilySymbol symbol = productFamily?.familySymbol;
            if (symbol != null && !symbol.IsActive)
            {
                symbol.Activate();
            }
            return symbol;
        }
    }
}
