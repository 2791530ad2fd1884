using System;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Common;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A connector as BelviLix compares connectors: its shape and size.
    /// </summary>
    public class CRevConnector
    {
        public CRevConnector(Connector connector)
        {
            this.connector = connector;
        }

        public Connector connector { get; private set; }

        public int id
        {
            get { return connector.Id; }
        }

        /// <summary>
        /// A new size each time: the diameter of a round connector, else its width and height.
        /// </summary>
        public DimensionData size
        {
            get { return isRound() ? new DimensionData { diameter = connector.Radius * 2 } : new DimensionData { width = connector.Width, height = connector.Height }; }
        }

        public bool isRound()
        {
            return connector.Shape == ConnectorProfileType.Round;
        }

        /// <summary>
        /// Whether the other connector has this one's shape and its width and height swapped.
        /// </summary>
        public bool isSimilar(CRevConnector other)
        {
            return !isRound() && !other.isRound() && same(connector.Width, other.connector.Height) && same(connector.Height, other.connector.Width);
        }

        /// <summary>
        /// Whether a reducer must join this connector to the other: their shapes or sizes differ.
        /// </summary>
        public bool isReducerNeededWith(CRevConnector other)
        {
            return isRound() != other.isRound() || (isRound() ? !same(connector.Radius, other.connector.Radius)
                : !same(connector.Width, other.connector.Width) || !same(connector.Height, other.connector.Height));
        }

        public static explicit operator bool(CRevConnector connector)
        {
            return connector != null && connector.connector != null;
        }

        private static bool same(double a, double b)
        {
            return Math.Abs(a - b) < 1e-6;
        }
    }
}
