/*
 * Builds one PNG strip from the type previews of several supports. Each preview is rendered at 128
 * pixels square, supports without one are dropped, and the rest are drawn left to right on a
 * single bitmap. The assembly and integrated entry points both pass their list to the same helper
 * and replace the caller's list, which becomes null when no preview exists.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BelviLixPluginsSHCommonData;

namespace BelviLixPluginsSHBusinessLogic
{
    /// <summary>
    /// Pictures of several supports: their types' previews side by side, as PNG.
    /// </summary>
    public static class SHDrawingLogic
    {
        private const int PreviewSize = 128;

        public static void GetPngStreamOfAssemblySH(List<SHInstance> shs, ref List<byte> pngStream)
        {
            pngStream = sideBySide(shs);
        }

        public static void GetPngStreamOfIntegratedSH(List<SHInstance> shs, ref List<byte> pngStream)
        {
            pngStream = sideBySide(shs);
        }

        private static List<byte> sideBySide(List<SHInstance> shs)
        {
            // Supports whose type is null or gives no preview are skipped, so positions in the
            // picture follow the remaining previews, not the list's indexes.
            List<Bitmap> previews = shs.Select(sh => sh.Instance.Symbol?.GetPreviewImage(new Size(PreviewSize, PreviewSize))).Where(b => b != null).ToList();
            if (previews.Count == 0)
            {
                return null;
            }
            using (Bitmap picture = new Bitmap(PreviewSize * previews.Count, PreviewSize))
            using (Graphics g = Graphics.FromImage(picture))
            using (MemoryStream stream = new MemoryStream())
            {
                for (int i = 0; i < previews.Count; i++)
                {
                    // Preview i goes at x = i * 128, so three previews give a 384 by 128 picture.
                    g.DrawImage(previews[i], i * PreviewSize, 0);
                }
                picture.Save(stream, ImageFormat.Png);
                return stream.ToArray().ToList();
            }
        }
    }
}
