/*
 * Builds in code a modal message window that stacks wrapped text, a "do not show again" check box
 * and one OK button. ShowWithCheckBox shows the window and reads the check box once the window has
 * closed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// A message box with a "don't show again" check box.
    /// </summary>
    public class MessageBoxWindow : Window
    {
        /// <summary>
        /// Shows the message modally; checkbox tells whether the user ticked the check box.
        /// </summary>
        public static MessageBoxResult ShowWithCheckBox(string text, string caption, MessageBoxImage image, out bool checkbox)
        {
            MessageBoxWindow window = new MessageBoxWindow(text, caption);
            window.ShowDialog();
            // IsChecked is a nullable bool, so comparing it with true turns an unset value into
            // false.
            checkbox = window.m_checkBox.IsChecked == true;
            return MessageBoxResult.OK;
        }

        private MessageBoxWindow(string text, string caption)
        {
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            m_checkBox = new CheckBox { Content = "Do not show this message again", Margin = new Thickness(12, 0, 12, 12) };
            // The button is both default and cancel, so Enter and Escape both close the window.
            Button ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, Margin = new Thickness(12), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (sender, args) => Close();
            StackPanel panel = new StackPanel();
            // MaxWidth with wrapping keeps long text from widening a window that sizes itself to
            // its content.
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(12) });
            panel.Children.Add(m_checkBox);
            panel.Children.Add(ok);
            Content = panel;
        }

        private readonly CheckBox m_checkBox;
    }
}
