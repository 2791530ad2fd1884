using System;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A text field with a button beside it. Without a command of its own, the button lets the
    /// user browse for a file to write, or a folder, whose path goes to the field. A validator,
    /// when set, checks the field's text whenever it changes.
    /// </summary>
    public class CRevBrowseEditAndButtonVM : VMBase
    {
        /// <summary>
        /// Checks a text; false with an error message when it is not valid.
        /// </summary>
        public delegate bool ValidationDelegate(string value, ref string error);

        /// <summary>
        /// Raised when the user has chosen a path with the button.
        /// </summary>
        public event EventHandler BrowseAccepted;

        public CRevBrowseEditAndButtonVM(string buttonText) : this(buttonText, null)
        {
            ButtonCommand = new RelayCommand(p => ExecuteButtonCommand());
        }

        public CRevBrowseEditAndButtonVM(string buttonText, RelayCommand buttonCommand)
        {
            ButtonText = buttonText;
            ButtonCommand = buttonCommand;
            TextField = string.Empty;
        }

        public string TextField
        {
            get => PropertyValue(() => TextField);
            set
            {
                SetPropertyValue(() => TextField, value);
                ForceValidation();
            }
        }

        public bool TextFieldReadOnly { get => PropertyValue(() => TextFieldReadOnly); set => SetPropertyValue(() => TextFieldReadOnly, value); }

        public string ButtonText { get => PropertyValue(() => ButtonText); set => SetPropertyValue(() => ButtonText, value); }

        public bool IsTextBoxTransparent { get => PropertyValue(() => IsTextBoxTransparent); set => SetPropertyValue(() => IsTextBoxTransparent, value); }

        public double TextWidth { get => PropertyValue(() => TextWidth); set => SetPropertyValue(() => TextWidth, value); }

        public double ButtonWidth { get => PropertyValue(() => ButtonWidth); set => SetPropertyValue(() => ButtonWidth, value); }

        public RelayCommand ButtonCommand { get; private set; }

        /// <summary>
        /// Whether the button asks for a file or a folder.
        /// </summary>
        public BrowsePathType BrowseType { get; set; }

        public ValidationDelegate ValueValidation { get; set; }

        /// <summary>
        /// The validator's message while the text is not valid, else null.
        /// </summary>
        public string ErrorText { get => PropertyValue(() => ErrorText); private set => SetPropertyValue(() => ErrorText, value); }

        /// <summary>
        /// Whether the user cancelled the last browse.
        /// </summary>
        public bool BrowseCancelled { get; private set; }

        /// <summary>
        /// Checks the text again with the validator.
        /// </summary>
        public void ForceValidation()
        {
            string error = null;
            ErrorText = ValueValidation == null || ValueValidation(TextField, ref error) ? null : error;
        }

        /// <summary>
        /// Asks for a file or a folder, starting at the field's path.
        /// </summary>
        protected virtual void ExecuteButtonCommand()
        {
            string chosen = null;
            if (BrowseType == BrowsePathType.bt_Folder)
            {
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = TextField })
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        chosen = dialog.SelectedPath;
                    }
                }
            }
            else
            {
                using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog { FileName = TextField, OverwritePrompt = false })
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        chosen = dialog.FileName;
                    }
                }
            }
            BrowseCancelled = chosen == null;
            if (!BrowseCancelled)
            {
                TextField = chosen;
                BrowseAccepted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
