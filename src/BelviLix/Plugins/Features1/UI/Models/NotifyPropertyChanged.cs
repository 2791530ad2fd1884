using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// Base of the plug-ins' models and view models: tells the view when a property changes.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without a name, the calling property's name is told.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
