using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalreRen
{
    /// <summary>
    /// Draws solids over a view in colours, outside the model: what it draws is kept by colour until
    /// it is drawn anew or the server is unregistered.
    /// </summary>
    public class RevitDirectContext3DRenderingServer
    {
        private readonly Guid m_serverId = Guid.NewGuid();
        private readonly Dictionary<ColorWithTransparency, List<Solid>> m_drawn = new Dictionary<ColorWithTransparency, List<Solid>>(new ColorWithTransparencyComparer());

        public RevitDirectContext3DRenderingServer(View view)
        {
            ViewId = view.Id;
        }

        public ElementId ViewId { get; }

        /// <summary>
        /// Whether faces are drawn filled; else only their edges.
        /// </summary>
        public bool RenderFaces { get; private set; } = true;

        /// <summary>
        /// The solids drawn, by colour.
        /// </summary>
        public IReadOnlyDictionary<ColorWithTransparency, List<Solid>> Drawn => m_drawn;

        public Guid GetServerId()
        {
            return m_serverId;
        }

        public void SetFaceRenderingOption(bool renderFaces)
        {
            RenderFaces = renderFaces;
        }

        public void DrawSolids(Dictionary<ColorWithTransparency, List<Solid>> colorToSolids)
        {
            m_drawn.Clear();
            foreach (KeyValuePair<ColorWithTransparency, List<Solid>> item in colorToSolids)
            {
                m_drawn[item.Key] = new List<Solid>(item.Value);
            }
        }

        public void DrawSolids(List<Solid> solids, ColorWithTransparency color)
        {
            DrawSolids(new Dictionary<ColorWithTransparency, List<Solid>> { { color, solids } });
        }

        public void DrawSolid(Solid solid, ColorWithTransparency color)
        {
            DrawSolids(new List<Solid> { solid }, color);
        }
    }
}
