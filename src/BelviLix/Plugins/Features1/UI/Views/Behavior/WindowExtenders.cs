/*
 * Lets a view model close a dialog by binding: a true or false value is copied to the window's
 * DialogResult. WPF accepts that only on a window opened with ShowDialog, and setting it closes
 * the window.
 */
using System.Windows;

namespace BelviLix.Plugins.Features1.UI.Views.Behavior
{
    /// <summary>
    /// Closes a dialog with the result its view model sets.
    /// </summary>
    public static class WindowExtenders
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(WindowExtenders), new PropertyMetadata(null, onDialogResultChanged));

        public static bool? GetDialogResult(Window window)
        {
            return (bool?)window.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(Window window, bool? value)
        {
            window.SetValue(DialogResultProperty, value);
        }

        private static void onDialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null is skipped, so resetting the bound value to null does nothing. The callback
            // runs only on a change, so setting the same result again does nothing either.
            if (d is Window window && e.NewValue != null)
            {
                window.DialogResult = (bool?)e.NewValue;
            }
        }
    }
}
