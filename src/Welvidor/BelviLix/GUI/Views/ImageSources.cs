using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// Shows a view model's drawing image in a WPF image.
    /// </summary>
    internal static class ImageSources
    {
        /// <summary>
        /// The image as a WPF image source; null for none.
        /// </summary>
        public static ImageSource of(System.Drawing.Image image)
        {
            if (image == null)
            {
                return null;
            }
            MemoryStream stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            stream.Position = 0;
            BitmapImage source = new BitmapImage();
            source.BeginInit();
            source.CacheOption = BitmapCacheOption.OnLoad;
            source.StreamSource = stream;
            source.EndInit();
            return source;
        }
    }
}
