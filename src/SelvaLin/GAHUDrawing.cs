/*
 * Builds the unit's 3D model in a C3dGmodel. It adds one grey box spanning Length, Width and
 * Height from the origin, then one coloured box for each used stream, with corners from
 * ConnectionBox.
 */
using Qdraw;

namespace SelvaLin
{
    /// <summary>
    /// The generic AHU's picture: the unit's box and a box a used air stream's connection, on its
    /// side at its place, coloured by stream.
    /// </summary>
    public class GAHUDrawing
    {
        private readonly GenericAHUData m_data;

        public GAHUDrawing(GenericAHUData data)
        {
            m_data = data;
        }

        public void CreateAHUGmModel(C3dGmodel model)
        {
            model.addBox(new double[] { 0, 0, 0 }, new double[] { m_data.Length, m_data.Width, m_data.Height }, 190, 190, 190);
            connection(model, m_data.IfOutdoorAir, m_data.OutdoorAirConnection, 0, 160, 0);
            connection(model, m_data.IfSupplyAir, m_data.SupplyAirConnection, 0, 0, 200);
            connection(model, m_data.IfExtractAir, m_data.ExtractAirConnection, 220, 180, 0);
            connection(model, m_data.IfExhaustAir, m_data.ExhaustAirConnection, 150, 80, 20);
        }

        /// <summary>
        /// The connection's box, 100 mm deep out of its side.
        /// </summary>
        public static double[][] ConnectionBox(GenericAHUData data, GenericAHUConnectionData c)
        {
            const double depth = 100;
            // Place is taken as a percentage along the side: Length 2000 and Place 25 put a Front
            // connection's centre at x 500, and a Width of 400 then spans x 300 to 700.
            double l = data.Length, w = data.Width, h = data.Height, p = c.Place / 100.0;
            double cw = c.Width / 2.0, ch = c.Height / 2.0;
            switch (c.Side)
            {
                // Left and Right connections lie along y at mid-height, and their box sticks out
                // by depth beyond x 0 or x Length.
                case AHUSideEnum.Left: return new[] { new[] { -depth, p * w - cw, h / 2 - ch }, new[] { 0.0, p * w + cw, h / 2 + ch } };
                case AHUSideEnum.Right: return new[] { new[] { l, p * w - cw, h / 2 - ch }, new[] { l + depth, p * w + cw, h / 2 + ch } };
                case AHUSideEnum.Front: return new[] { new[] { p * l - cw, -depth, h / 2 - ch }, new[] { p * l + cw, 0.0, h / 2 + ch } };
                case AHUSideEnum.Back: return new[] { new[] { p * l - cw, w, h / 2 - ch }, new[] { p * l + cw, w + depth, h / 2 + ch } };
                // On Top and Bottom the connection's Height runs across y, centred on the width's
                // midline.
                case AHUSideEnum.Top: return new[] { new[] { p * l - cw, w / 2 - ch, h }, new[] { p * l + cw, w / 2 + ch, h + depth } };
                // Bottom, and any other side value, lands here.
                default: return new[] { new[] { p * l - cw, w / 2 - ch, -depth }, new[] { p * l + cw, w / 2 + ch, 0.0 } };
            }
        }

        private void connection(C3dGmodel model, bool used, GenericAHUConnectionData c, int r, int g, int b)
        {
            // Unused streams add nothing.
            if (used)
            {
                double[][] box = ConnectionBox(m_data, c);
                model.addBox(box[0], box[1], r, g, b);
            }
        }
    }
}
