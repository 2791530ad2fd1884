using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A text field with a button beside it. Without a command of its own, the button lets the
    /// user browse for a file to write, whose path goes to the field.
    /// </summary>
    public class CRevBrowseEditAndButtonVM : VMBase
    {
        public CRevBrowseEditAndButtonVM(string buttonText) : this(buttonText, null)
        {
            ButtonCommand = new RelayCommand(p => browse());
        }

        public CRevBrowseEditAndButtonVM(string buttonText, RelayCommand buttonCommand)
        {
            ButtonText = buttonText;
            ButtonCommand = buttonCommand;
            TextField = string.Empty;
        }

        public string TextField { get => PropertyValue(() => TextField); set => SetPropertyValue(() => TextField, value); }

        public bool TextFieldReadOnly { get => PropertyValue(() => TextFieldReadOnly); set => SetPropertyValue(() => TextFieldReadOnly, value); }

        public string ButtonText { get => PropertyValue(() => ButtonText); set => SetPropertyValue(() => ButtonText, value); }

        public bool IsTextBoxTransparent { get => PropertyValue(() => IsTextBoxTransparent); set => SetPropertyValue(() => IsTextBoxTransparent, value); }

        public double TextWidth { get => PropertyValue(() => TextWidth); set => SetPropertyValue(() => TextWidth, value); }

        public double ButtonWidth { get => PropertyValue(() => ButtonWidth); set => SetPropertyValue(() => ButtonWidth, value); }

        public RelayCommand ButtonCommand { get; private set; }

        private void browse()
        {
            using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog { FileName = TextField, OverwritePrompt = false })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    TextField = dialog.FileName;
                }
            }
        }
    }
}
