/*
 * Code-behind for the create-views window. It filters typed text through a character whitelist and
 * keeps a list's only selected item from being clicked off.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelviLix.Plugins.Features1.UI;
using BelviLix.Plugins.Features1.UI.Models;
using NorroVan.Utils;

namespace NorroVan.Views.ViewManager
{
    /// <summary>
    /// Interaction logic for WinCreateViews.xaml
    /// </summary>
    public partial class WinCreateViews : Window
    {
        public WinCreateViews()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the input handled drops it, so blocked characters never reach the text box.
        /// </summary>
        private void NumberDigits_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (matchForbiddenSymbol(e.Text))
            {
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }

        private bool matchForbiddenSymbol(string symbol)
        {
            // The pattern matches when the text ends in one or more characters outside letters,
            // digits and the listed symbols. Typing "a" or "#" passes, while a space or an
            // accented letter is blocked.
            bool forbidden = new Regex(@"[^0-9A-Za-z!@#\$%\^&\*\(\)_\-\+=\.,/]+$").IsMatch(symbol);
            return forbidden;
        }

        /// <summary>
        /// Same guard as in the dependent floor plan window: a click on the only selected item is
        /// swallowed so that item stays selected.
        /// </summary>
        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb.SelectedItems.Count == 1)
            {
                ListBoxItem lbi = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
                if (lbi != null && lbi.Content == lb.SelectedItem)
                {
                    e.Handled = true;
                }
            }
        }
    }
}
