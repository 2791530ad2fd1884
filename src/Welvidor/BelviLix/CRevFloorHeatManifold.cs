using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A floor heat manifold: mechanical equipment whose free piping connectors feed the circuits
    /// (flow out) and take them back (flow in); a circuit takes the first free pair.
    /// </summary>
    public class CRevFloorHeatManifold
    {
        public CRevFloorHeatManifold(FamilyInstance manifold)
        {
            this.manifold = manifold;
        }

        public FamilyInstance manifold { get; private set; }

        public Connector supply
        {
            get { return free(FlowDirectionType.Out); }
        }

        public Connector returnConnector
        {
            get { return free(FlowDirectionType.In); }
        }

        /// <summary>
        /// Whether a circuit can still be connected: a free supply and return.
        /// </summary>
        public bool hasFreeCircuit
        {
            get { return supply != null && returnConnector != null; }
        }

        /// <summary>
        /// Whether the element is a manifold with a free circuit.
        /// </summary>
        public static bool isManifold(Autodesk.Revit.DB.Element element)
        {
            return element is FamilyInstance instance && element.Category?.Id.Value == (long)BuiltInCategory.OST_MechanicalEquipment && new CRevFloorHeatManifold(instance).hasFreeCircuit;
        }

        private Connector free(FlowDirectionType direction)
        {
            return CRevElement.connectors(manifold).FirstOrDefault(c => c.Domain == Domain.DomainPiping && c.Direction == direction && !c.IsConnected);
        }
    }
}
