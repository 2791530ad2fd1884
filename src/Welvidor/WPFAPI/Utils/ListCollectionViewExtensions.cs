using System.Windows.Data;

namespace Welvidor.WPFAPI.Utils
{
    /// <summary>
    /// Helpers on collection views.
    /// </summary>
    public static class ListCollectionViewExtensions
    {
        /// <summary>
        /// Refreshes the view, first ending a row the user is adding or editing in a grid, which
        /// would otherwise make Refresh throw.
        /// </summary>
        public static void RefreshSafe(this ListCollectionView view)
        {
            if (view.IsAddingNew)
            {
                view.CommitNew();
            }
            if (view.IsEditingItem)
            {
                view.CommitEdit();
            }
            view.Refresh();
        }
    }
}
