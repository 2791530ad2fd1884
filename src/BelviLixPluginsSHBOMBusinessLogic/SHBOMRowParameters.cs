using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BelviLixPluginsSHCommonData;

namespace BelviLixPluginsSHBOMBusinessLogic
{
    /// <summary>
    /// What a support's row of the bill of materials shows: its picture.
    /// </summary>
    public static class SHBOMRowParameters
    {
        /// <summary>
        /// The support type's preview as PNG; null when the support or its type has none.
        /// </summary>
        public static List<byte> GetPngStreamOfSH(SHInstance sh)
        {
            using (Bitmap preview = sh?.Instance.Symbol?.GetPreviewImage(new Size(128, 128)))
            using (MemoryStream stream = new MemoryStream())
            {
                if (preview == null)
                {
                    return null;
                }
                preview.Save(stream, ImageFormat.Png);
                return stream.ToArray().ToList();
            }
        }
    }
}
