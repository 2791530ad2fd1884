using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A list item with an image beside its texts.
    /// </summary>
    public class CRevImageItemVM : SimpleItemVM
    {
        public CRevImageItemVM(System.Drawing.Image image, string text1, string text2, long id) : base(text1, text2)
        {
            Image = image;
            Id = id;
        }

        public System.Drawing.Image Image { get; private set; }
    }
}
