using System;
using BelviLix.Plugins.Features1.UI.Models;

namespace NorroVan.Models
{
    /// <summary>
    /// An item of a list or grid cell that wraps a value; the typed items derive from it.
    /// </summary>
    public abstract class SimpleItemData : NotifyPropertyChanged
    {
        /// <summary>
        /// Told whether the value differs from the one the item was made with, on each change.
        /// </summary>
        public Action<bool> UpdateStatus { get; set; }

        /// <summary>
        /// The text the item shows.
        /// </summary>
        public abstract string Display { get; }

        /// <summary>
        /// The type of the wrapped value, or null when the item holds none.
        /// </summary>
        public abstract Type GetDataType();

        public abstract object GetData();
    }
}
