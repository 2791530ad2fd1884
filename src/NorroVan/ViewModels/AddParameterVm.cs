/*
 * Holds the column choices for the copy dialog. InitData takes the parameters on offer and adds
 * one row for each editable, visible column, ordered by Index. Add appends a row preset to the
 * first parameter, and Remove drops the row it is given. OK strips rows left without a parameter,
 * then closes the window with a true result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BelviLix.Plugins.Features1.UI.ViewModels;
using NorroVan.Models.ViewManager;

namespace NorroVan.ViewModels
{
    /// <summary>
    /// Chooses the parameters the copy dialog shows as columns, in order.
    /// </summary>
    public class AddParameterVm
    {
        public List<ViewManagerConlumnInfo> Parameters { get; private set; } = new List<ViewManagerConlumnInfo>();

        public ObservableCollection<AddParameterItem> Datas { get; } = new ObservableCollection<AddParameterItem>();

        /// <summary>
        /// The parameters to choose from; those shown now are chosen.
        /// </summary>
        public void InitData(List<ViewManagerConlumnInfo> columns)
        {
            // A null list becomes empty, so AddCommand stays disabled and no rows are added.
            Parameters = columns ?? new List<ViewManagerConlumnInfo>();
            foreach (ViewManagerConlumnInfo column in Parameters.Where(c => c.IsCanEdit && c.IsVisible).OrderBy(c => c.Index))
            {
                Datas.Add(new AddParameterItem { SelectedItem = column });
            }
        }

        /// <summary>
        /// Only enabled when there are parameters, so a new row starts with one chosen.
        /// </summary>
        public RelayCommand AddCommand => new RelayCommand(param => Datas.Add(new AddParameterItem { SelectedItem = Parameters.FirstOrDefault() }), param => Parameters.Count > 0);

        public RelayCommand RemoveCommand => new RelayCommand(param => Datas.Remove(param as AddParameterItem));

        public RelayCommand OkCommand => new RelayCommand(param =>
        {
            // These rows are copied to a list first, because removing from Datas while enumerating
            // it would throw.
            List<AddParameterItem> empty = Datas.Where(d => d.SelectedItem == null).ToList();
            empty.ForEach(d => Datas.Remove(d));
            ((Window)param).DialogResult = true;
        });
    }
}
