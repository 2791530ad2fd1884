using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.Models;
using BelviLix.Plugins.Features1.UI.ViewModels;
using NorroVan.Models;
using NorroVan.Views.ViewManager;

namespace NorroVan.ViewModels.ViewManager
{
    /// <summary>
    /// The dialog that makes new views: the view types to make (the first one chosen), a name added
    /// to the type's name, and the check of the new names against those in use.
    /// </summary>
    public abstract class CreateViewsVm : NotifyPropertyChanged
    {
        private string m_additionalName = "";

        protected CreateViewsVm(ViewFamily family)
        {
            ViewFamilyTypes = StaticData.ViewTypes.Where(t => t.Data != null && t.Data.ViewFamily == family).ToList();
            ViewFamilyTypes.ForEach(t => t.IsSelected = false);
            if (ViewFamilyTypes.Count > 0)
            {
                ViewFamilyTypes[0].IsSelected = true;
            }
        }

        public List<SimpleItemData<ViewFamilyType>> ViewFamilyTypes { get; }

        public string AdditionalName
        {
            get => m_additionalName;
            set { m_additionalName = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// True for a name already in use.
        /// </summary>
        public Predicate<string> RepeatNamePredicate { get; set; }

        /// <summary>
        /// The names of the views the dialog will make.
        /// </summary>
        public abstract List<string> NewNames();

        /// <summary>
        /// The new names with whether each is in use already.
        /// </summary>
        public List<ResultInfo> Results()
        {
            return NewNames().Select(n => new ResultInfo { Name = n, IsRepeat = RepeatNamePredicate?.Invoke(n) ?? false }).ToList();
        }

        protected string TypeName(SimpleItemData<ViewFamilyType> type)
        {
            string name = type.Data.Name ?? "";
            return string.IsNullOrEmpty(AdditionalName) ? name : name + " - " + AdditionalName;
        }

        /// <summary>
        /// Shows the names to make; when the user creates them, the dialog closes with OK.
        /// </summary>
        public RelayCommand OkCommand => new RelayCommand(param =>
        {
            WinCreateViewResult result = new WinCreateViewResult(Results()) { Owner = param as Window };
            if (result.ShowDialog() == true)
            {
                ((Window)param).DialogResult = true;
            }
        }, param => ViewFamilyTypes.Any(t => t.IsSelected));
    }
}
