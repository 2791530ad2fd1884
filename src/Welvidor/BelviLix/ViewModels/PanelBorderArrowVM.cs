/*
 * Backs a dialog where the user picks a primary and a secondary panel from two sorted views of the
 * same panel list, optionally picks a symbol, and confirms. The constructor builds both views and
 * wires three commands. The symbol command raises ShowSymbolSelection for the view to act on. The
 * swap command exchanges the two views, and the OK command's enablement depends on both
 * selections, the preview image and property validation.
 */
using System;
using System.Collections.Generic;

using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels.Utils;

using System.Drawing;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace Welvidor.BelviLix.ViewModels
{
    internal class PanelBorderArrowVM : WindowVM
    {
        /// <summary>
        /// Both views are built from the same panels list, which CreateAllPanelList sorts in place,
        /// so the caller's list ends up sorted too.
        /// </summary>
        public PanelBorderArrowVM(List<SimpleItemVM> panels, bool isEnableSymbolSelection)
        {
            PrimaryPanels = CreateAllPanelList(panels);
            SecondaryPanels = CreateAllPanelList(panels);
            IsEnableSymbolSelectionButton = isEnableSymbolSelection;

            OkButtonClickedCmd = new RelayCommand(OkCmdExecute, CanOkCmdExecute);
            SymbolSelectionCmd = new RelayCommand(SymbolSelection);
            SwitchPSButtonClickedCmd = new RelayCommand(SwitchPSButtonClicked);
        }

        /// <summary>
        /// Marked restorable, so these selections can be carried over from earlier use of the
        /// dialog rather than starting empty.
        /// </summary>
        [RestorableProperty()]
        public SimpleItemVM SelectedPrimaryPanel { get; set; }
        [RestorableProperty()]
        public SimpleItemVM SelectedSecondaryPanel { get; set; }

        public ListCollectionView PrimaryPanels { get => PropertyValue(() => PrimaryPanels); private set => SetPropertyValue(() => PrimaryPanels, value); }
        public ListCollectionView SecondaryPanels { get => PropertyValue(() => SecondaryPanels); private set => SetPropertyValue(() => SecondaryPanels, value); }

        public System.Drawing.Image PreviewImage { get => PropertyValue(() => PreviewImage); set => SetPropertyValue(() => PreviewImage, value); }
        public bool IsEnableSymbolSelectionButton { get => PropertyValue(() => IsEnableSymbolSelectionButton); private set => SetPropertyValue(() => IsEnableSymbolSelectionButton, value); }

        public bool ShowSymbolSelection { get => PropertyValue(() => ShowSymbolSelection); set => SetPropertyValue(() => ShowSymbolSelection, value); }
        public int ShowSymbolSelectionResult { get => PropertyValue(() => ShowSymbolSelectionResult); set => SetPropertyValue(() => ShowSymbolSelectionResult, value); }
        public object ShowSymbolSelectionTarget { get => PropertyValue<object>("ShowSymbolSelectionTarget"); set => SetPropertyValue<object>("ShowSymbolSelectionTarget", value); }

        public RelayCommand OkButtonClickedCmd { get; private set; }
        public RelayCommand SymbolSelectionCmd { get; private set; }
        public RelayCommand SwitchPSButtonClickedCmd { get; private set; }

        private void OkCmdExecute(object param)
        {
        }

        /// <summary>
        /// When the view model is not in use the command is always enabled. Otherwise both panels
        /// must be selected, and a preview image is required only when symbol selection is enabled.
        /// Example: with symbol selection off and no image, the result falls through to
        /// ValidateProperties.
        /// </summary>
        private bool CanOkCmdExecute(object param)
        {
            if (!InUse)
            {
                return true;
            }
            if (SelectedPrimaryPanel == null)
            {
                return false;
            }
            if (SelectedSecondaryPanel == null)
            {
                return false;
            }
            if (PreviewImage == null && IsEnableSymbolSelectionButton)
            {
                return false;
            }

            return this.ValidateProperties();
        }

        /// <summary>
        /// Records which element asked for symbol selection, then sets the flag the view watches.
        /// The target is set first so that it is already in place when the flag changes.
        /// </summary>
        private void SymbolSelection(object param)
        {
            ShowSymbolSelectionTarget = param;
            ShowSymbolSelection = true;
        }

        /// <summary>
        /// Swaps only the two views. SelectedPrimaryPanel and SelectedSecondaryPanel keep their
        /// current values.
        /// </summary>
        private void SwitchPSButtonClicked(object param)
        {
            var temp = PrimaryPanels;
            PrimaryPanels = SecondaryPanels;
            SecondaryPanels = temp;
        }

        /// <summary>
        /// Sorts the given list in place before wrapping it in a ListCollectionView and refreshing,
        /// so the view starts in sorted order.
        /// </summary>
        private ListCollectionView CreateAllPanelList(List<SimpleItemVM> value)
        {
            value.Sort();
            var result = new ListCollectionView(value);
            result.Refresh();
            return result;
        }
    }
}
