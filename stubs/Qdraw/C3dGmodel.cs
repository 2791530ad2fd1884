// Stand-in for Qdraw's picture model: the boxes a picture is made of.
using System.Collections.Generic;

namespace Qdraw
{
    public class C3dGmodel
    {
        /// <summary>
        /// The boxes: corners (x, y, z of the low and the high corner) and colour (r, g, b).
        /// </summary>
        public List<(double[] min, double[] max, int[] color)> Boxes { get; } = new List<(double[], double[], int[])>();

        public void addBox(double[] min, double[] max, int r, int g, int b)
        {
            Boxes.Add((min, max, new[] { r, g, b }));
        }
    }
}
