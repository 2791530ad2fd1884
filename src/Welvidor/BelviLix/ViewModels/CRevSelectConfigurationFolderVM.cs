using System;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A configuration file or folder of the Options window: the user's path, and the project's own
    /// path that is used instead while the project overrides it.
    /// </summary>
    internal class CRevSelectConfigurationFolderVM : SimpleItemVM
    {
        public CRevSelectConfigurationFolderVM(int id, String text, CRevBrowseEditAndButtonVM confFileBrowser, String buttonText, BrowsePathType type, CRevBrowseEditAndButtonVM.ValidationDelegate validation)
            : base(text, id)
        {
            ConfFileBrowser = confFileBrowser;
            ConfFileBrowser.BrowseType = type;
            ConfFileBrowser.ValueValidation = validation;
            ProjectConfFileBrowser = new CRevBrowseEditAndButtonVM(buttonText) { BrowseType = type, ValueValidation = validation };
        }

        public CRevBrowseEditAndButtonVM ConfFileBrowser { get; private set; }

        public CRevBrowseEditAndButtonVM ProjectConfFileBrowser { get; private set; }

        public bool IsProjectOverride { get => PropertyValue(() => IsProjectOverride); set => SetPropertyValue(() => IsProjectOverride, value); }
    }
}
