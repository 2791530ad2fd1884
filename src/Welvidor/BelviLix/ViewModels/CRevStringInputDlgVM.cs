using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A dialog that asks for a text. Setting IsOpen opens it; the view shows it modally and sets
    /// the text and how the user closed it before IsOpen returns to false.
    /// </summary>
    public class CRevStringInputDlgVM : VMBase
    {
        public string Tittle { get => PropertyValue(() => Tittle); set => SetPropertyValue(() => Tittle, value); }

        public string Message { get => PropertyValue(() => Message); set => SetPropertyValue(() => Message, value); }

        public string InputValue1 { get => PropertyValue(() => InputValue1); set => SetPropertyValue(() => InputValue1, value); }

        public bool IsOpen { get => PropertyValue(() => IsOpen); set => SetPropertyValue(() => IsOpen, value); }

        public MessageBoxResults DialogResult { get => PropertyValue(() => DialogResult); set => SetPropertyValue(() => DialogResult, value); }
    }
}
