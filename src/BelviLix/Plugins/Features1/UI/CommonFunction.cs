/*
 * Converts a System.Drawing bitmap to a frozen WPF BitmapImage by encoding it as PNG into a memory
 * stream; a null bitmap gives null.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace BelviLix.Plugins.Features1.UI
{
    class CommonFunction
    {
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            BitmapImage result = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);

                result.BeginInit();
                result.StreamSource = stream;
                // OnLoad makes EndInit read the whole stream, so the image stays valid after the
                // using block disposes it; Freeze then lets other threads use it.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.EndInit();
                result.Freeze();
            }

            return result;
        }
    }
}
