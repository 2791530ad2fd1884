// Stand-in for Qdraw's picture: the model it shows, the view angle and background, and its extent.
using System;
using System.Linq;

namespace Qdraw
{
    public class C3dGeometry : IDisposable
    {
        public C3dGmodel PictureModel { get; private set; }
        public bool OriginalPictureOrigin { get; private set; }
        public bool TextVisibleInRenderedMode { get; private set; }
        public int[] ViewAngle { get; private set; } = { 0, 0 };
        public int[] BackgroundColor { get; private set; } = { 0, 0, 0 };

        /// <summary>
        /// The low and high corner of the model's boxes, once calculated.
        /// </summary>
        public double[][] Extent { get; private set; }

        public void useOriginalPictureOrigin() => OriginalPictureOrigin = true;

        public void calculatePictureModel()
        {
            if (PictureModel == null || PictureModel.Boxes.Count == 0) return;
            Extent = new[]
            {
                Enumerable.Range(0, 3).Select(i => PictureModel.Boxes.Min(b => b.min[i])).ToArray(),
                Enumerable.Range(0, 3).Select(i => PictureModel.Boxes.Max(b => b.max[i])).ToArray(),
            };
        }

        public void enableTextVisibilityInRenderedMode(bool visible) => TextVisibleInRenderedMode = visible;

        public void setPictureModel(C3dGmodel model)
        {
            PictureModel = model;
            calculatePictureModel();
        }

        public void setViewAngle(int horizontal, int vertical) => ViewAngle = new[] { horizontal, vertical };

        public void setRenderBkgColor(int r, int g, int b) => BackgroundColor = new[] { r, g, b };

        public void Dispose() => PictureModel = null;
    }
}
