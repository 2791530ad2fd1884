using System.Collections.Generic;
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.Models;

namespace NorroVan.Models
{
    /// <summary>
    /// A linked model in the copy dialog: its rows to choose from.
    /// </summary>
    public class LinkDataItems<T> : NotifyPropertyChanged where T : BaseData
    {
        private bool m_isChecked;

        public string Name { get; set; }

        public List<T> Datas { get; set; } = new List<T>();

        /// <summary>
        /// The elevation base most of the link's levels use.
        /// </summary>
        public string LevelBase { get; set; }

        public RevitLinkInstance RevitLinkInstance { get; set; }

        /// <summary>
        /// All the link's rows chosen.
        /// </summary>
        public bool IsChecked
        {
            get => m_isChecked;
            set
            {
                m_isChecked = value;
                Datas.ForEach(d => d.IsChecked = value);
                OnPropertyChanged();
            }
        }
    }
}
