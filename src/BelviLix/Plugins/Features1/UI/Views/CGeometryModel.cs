using Qdraw;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// A picture for the view: the 3D geometry and whether the view resets its zoom to it.
    /// </summary>
    public class CGeometryModel
    {
        public C3dGeometry Geometry { get; set; }

        public bool RestZoom { get; set; }

        public bool Is3dGeo { get; set; }
    }
}
