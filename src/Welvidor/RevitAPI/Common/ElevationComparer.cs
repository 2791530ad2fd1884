using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Common
{
    /// <summary>
    /// Orders levels from the lowest elevation up.
    /// </summary>
    public class ElevationComparer : IComparer<Level>
    {
        public int Compare(Level x, Level y)
        {
            return x.Elevation.CompareTo(y.Elevation);
        }
    }
}
