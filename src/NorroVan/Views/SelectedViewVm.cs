/*
 * View model for the view picker window. It holds the views on offer, the chosen view and a
 * nullable dialog result. The OK command sets that result to true, which raises a change
 * notification.
 */
using System.Collections.Generic;
using System.Windows.Interop;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;
using Autodesk.Revit.DB;

using BelviLix.Plugins.Features1.UI;

namespace NorroVan.Views
{
    public class SelectedViewVm : NotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for OkCommand; it stays null until the property is first read.
        /// </summary>
        public RelayCommand m_OkCommand;

        public RelayCommand OkCommand
        {
            get
            {
                // The command is built on the first read and the same instance is returned every
                // time after.
                if (m_OkCommand == null)
                {
                    m_OkCommand = new RelayCommand(param =>
                    {
                        DialogResultValue = true;
                    });
                }
                return m_OkCommand;
            }
        }

        private Autodesk.Revit.DB.View selectedView;
        public Autodesk.Revit.DB.View SelectedView
        {
            get { return selectedView; }
            set
            {
                selectedView = value;
                // Raises the notification on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(SelectedView));
            }
        }
        /// <summary>
        /// Plain property with no change notification, so it must be filled before the window binds
        /// to it.
        /// </summary>
        public List<Autodesk.Revit.DB.View> Views { set; get; }
        private bool? _dialogResult;
        public bool? DialogResultValue
        {
            get { return _dialogResult; }
            set
            {
                // Notifies only on a real change, so setting true twice raises one event. The
                // value starts as null, meaning no result yet.
                if (_dialogResult != value)
                {
                    _dialogResult = value;
                    OnPropertyChanged(nameof(DialogResultValue));
                }
            }
        }
    }
}
