using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.Models;
using NorroVan.Utils;

namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// A page of the project wizard: its rows come from the document (InitData); Apply writes the
    /// edits to it through the external event, Cancel undoes them, Refresh reads it again.
    /// </summary>
    public abstract class ProjectWizardBaseVm : NotifyPropertyChanged
    {
        private bool m_isApplyBtnEnable;
        private bool m_isCancelBtnEnable;
        private bool m_isEdited;

        public UIDocument UIDoc { get; set; }

        public Document Doc => UIDoc?.Document;

        public ExternalEventHelper ExternalEventHelper { get; set; }

        public bool IsApplyBtnEnable
        {
            get => m_isApplyBtnEnable;
            set { m_isApplyBtnEnable = value; OnPropertyChanged(); }
        }

        public bool IsCancelBtnEnable
        {
            get => m_isCancelBtnEnable;
            set { m_isCancelBtnEnable = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The page holds edits not applied yet.
        /// </summary>
        public bool IsEdited
        {
            get => m_isEdited;
            set { m_isEdited = value; OnPropertyChanged(); }
        }

        public abstract void InitData();

        /// <summary>
        /// Enables Apply and Cancel while the page holds edits.
        /// </summary>
        public abstract void UpdateBtnStatus();

        public abstract void Refresh(object param);

        public abstract bool ApplyChanges(object param);

        public abstract bool UndoChanges(object param);

        public RelayCommand ApplyCommand => new RelayCommand(param => ApplyChanges(param));

        public RelayCommand UndoCommand => new RelayCommand(param => UndoChanges(param));

        public RelayCommand RefreshCommand => new RelayCommand(param => Refresh(param));
    }
}
