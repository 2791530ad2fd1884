using Autodesk.Revit.DB;

namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// A base that level elevations are measured from: the project base point (code 0) or the
    /// survey point (code 1), with its elevation in millimetres.
    /// </summary>
    public class ElevationBase
    {
        public ElevationBase(BasePoint point)
        {
            Code = point.IsShared ? 1 : 0;
            Name = point.IsShared ? "Survey Point" : "Project Base Point";
            BaseElevation = point.Position.Z * 304.8;
        }

        public int Code { get; }

        public string Name { get; }

        public double BaseElevation { get; }
    }
}
