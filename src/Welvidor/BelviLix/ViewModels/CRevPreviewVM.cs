/*
 * Holds the preview's views and the chosen one, raising ViewChanged when the user moves from one
 * chosen view to another.
 */
using System;
using System.Collections.Generic;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The preview's views; choosing another raises ViewChanged.
    /// </summary>
    public class CRevPreviewVM : VMBase
    {
        public event EventHandler ViewChanged;

        public List<SimpleItemVM> Views { get => PropertyValue(() => Views); set => SetPropertyValue(() => Views, value); }

        public SimpleItemVM SelectedView
        {
            get => PropertyValue(() => SelectedView);
            set
            {
                // The check runs before the set, which would make the two equal; the first choice,
                // made while nothing is chosen, and a repeated choice raise no event.
                bool changed = SelectedView != null && SelectedView != value;
                SetPropertyValue(() => SelectedView, value);
                if (changed)
                {
                    ViewChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
