using System.Windows.Data;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The pressure drop targets by category: the disciplines, and the categories of each with the
    /// pressure drop per metre that sizing aims at.
    /// </summary>
    internal class CRevPressureDropByCategoryVM : VMBase
    {
        public CRevPressureDropByCategoryVM(ListCollectionView disciplines, ListCollectionView categoryList)
        {
            Disciplines = disciplines;
            CategoryList = categoryList;
        }

        public ListCollectionView Disciplines { get; private set; }

        public ListCollectionView CategoryList { get; private set; }
    }
}
