using System;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A path field with its Browse button: the button asks for a file or a folder and puts the
    /// choice in the field. A validator, when set, checks the field's text whenever it changes.
    /// </summary>
    public class CRevBrowseEditAndButtonVM : VMBase
    {
        /// <summary>
        /// Checks a text; false with an error message when it is not valid.
        /// </summary>
        public delegate bool ValidationDelegate(String value, ref String error);

        /// <summary>
        /// Raised when the user has chosen a path with the button.
        /// </summary>
        public event EventHandler BrowseAccepted;

        public CRevBrowseEditAndButtonVM(String buttonText)
        {
            ButtonText = buttonText;
            TextField = "";
            ButtonCommand = new RelayCommand(p => ExecuteButtonCommand());
        }

        public String ButtonText { get => PropertyValue(() => ButtonText); set => SetPropertyValue(() => ButtonText, value); }

        public RelayCommand ButtonCommand { get; private set; }

        public String TextField
        {
            get => PropertyValue(() => TextField);
            set
            {
                SetPropertyValue(() => TextField, value);
                ForceValidation();
            }
        }

        public bool TextFieldReadOnly { get => PropertyValue(() => TextFieldReadOnly); set => SetPropertyValue(() => TextFieldReadOnly, value); }

        /// <summary>
        /// Whether the button asks for a file or a folder.
        /// </summary>
        public BrowsePathType BrowseType { get; set; }

        public ValidationDelegate ValueValidation { get; set; }

        /// <summary>
        /// The validator's message while the text is not valid, else null.
        /// </summary>
        public String ErrorText { get => PropertyValue(() => ErrorText); private set => SetPropertyValue(() => ErrorText, value); }

        /// <summary>
        /// Whether the user cancelled the last browse.
        /// </summary>
        public bool BrowseCancelled { get; private set; }

        /// <summary>
        /// Checks the text again with the validator.
        /// </summary>
        public void ForceValidation()
        {
            String error = null;
            ErrorText = ValueValidation == null || ValueValidation(TextField, ref error) ? null : error;
        }

        /// <summary>
        /// Asks for a file or folder, starting at the field's path.
        /// </summary>
        protected virtual void ExecuteButtonCommand()
        {
            String chosen = null;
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
                using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog { FileName = TextField, CheckFileExists = false })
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
