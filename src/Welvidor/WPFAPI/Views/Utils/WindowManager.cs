using System;
using System.Collections.Generic;
using System.Windows;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Interfaces;

namespace Welvidor.WPFAPI.Views.Utils
{
    /// <summary>
    /// Shows the add-in's windows over the host's main window, with their view model as data. A
    /// window comes back where it was last closed under the same view model id, and its view model
    /// is told when the window has loaded and when it has closed.
    /// </summary>
    public class WindowManager
    {
        public static WindowManager Instance { get; } = new WindowManager();

        /// <summary>
        /// Shows the window modally; true when it closed with OK.
        /// </summary>
        public bool ShowWindow(Window window, WindowVM vm, string vmId, bool restorePosition)
        {
            prepare(window, vm, vmId, restorePosition);
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// Shows the window and returns at once; the window stays usable beside the host.
        /// </summary>
        public void ShowModelessWindow(Window window, WindowConfiguration conf)
        {
            prepare(window, conf.ViewModel, conf.VmId, true);
            window.Show();
        }

        /// <summary>
        /// Closes a modal window with OK or Cancel, when its view model, if it asks to confirm,
        /// agrees.
        /// </summary>
        public static void Close(Window window, bool ok)
        {
            IConfirmOnExitVM confirm = window.DataContext as IConfirmOnExitVM;
            if (confirm == null || (ok ? confirm.ConfirmOnOK() : confirm.ConfirmOnCancel()))
            {
                window.DialogResult = ok;
            }
        }

        private void prepare(Window window, WindowVM vm, string vmId, bool restorePosition)
        {
            window.DataContext = vm;
            new System.Windows.Interop.WindowInteropHelper(window).Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            Point position;
            if (restorePosition && vmId != null && m_positions.TryGetValue(vmId, out position))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = position.X;
                window.Top = position.Y;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            window.Loaded += (sender, args) => vm.OnWindowLoaded();
            window.Closed += (sender, args) =>
            {
                if (vmId != null)
                {
                    m_positions[vmId] = new Point(window.Left, window.Top);
                }
                vm.OnWindowClosed(window.DialogResult == true);
            };
        }

        private readonly Dictionary<string, Point> m_positions = new Dictionary<string, Point>();
    }
}
