using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// Colours are the same when their red, green, blue and transparency are.
    /// </summary>
    public class ColorWithTransparencyComparer : IEqualityComparer<ColorWithTransparency>
    {
        public bool Equals(ColorWithTransparency a, ColorWithTransparency b)
        {
            return a.GetRed() == b.GetRed() && a.GetGreen() == b.GetGreen() && a.GetBlue() == b.GetBlue() && a.GetTransparency() == b.GetTransparency();
        }

        public int GetHashCode(ColorWithTransparency c)
        {
            return (int)(c.GetRed() | c.GetGreen() << 8 | c.GetBlue() << 16) ^ (int)c.GetTransparency() << 24;
        }
    }
}
