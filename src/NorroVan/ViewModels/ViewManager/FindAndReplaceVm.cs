using System.Windows;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// The find and replace dialog: the text to find and the text that replaces it.
    /// </summary>
    public class FindAndReplaceVm : NotifyPropertyChanged
    {
        private string m_find = "";
        private string m_replace = "";

        public string Find
        {
            get => m_find;
            set { m_find = value; OnPropertyChanged(); }
        }

        public string Replace
        {
            get => m_replace;
            set { m_replace = value; OnPropertyChanged(); }
        }

        public RelayCommand OkCommand => new RelayCommand(param => ((Window)param).DialogResult = true, param => !string.IsNullOrEmpty(Find));
    }
}
