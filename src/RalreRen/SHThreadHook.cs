/*
 * Turns polling into mouse events: a background thread compares the buttons and cursor position
 * with its last reading every 10 ms and raises down, up and move events for what changed, until
 * Stop clears the flag and joins it. Handlers run on that thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace RalreRen
{
    /// <summary>
    /// Watches the mouse while a pick runs: a thread reads its buttons and place every 10 ms and
    /// raises a down, up or move event on each change.
    /// </summary>
    public class SHThreadHook
    {
        private Thread m_thread;
        /// <summary>
        /// Volatile so that the watcher loop sees the false that Stop writes from another thread.
        /// </summary>
        private volatile bool m_running;

        public event MouseEventHandler OnMouseDown;
        public event MouseEventHandler OnMouseUp;
        public event MouseEventHandler OnMouseMove;

        public void Start()
        {
            m_running = true;
            m_thread = new Thread(watch) { IsBackground = true };
            m_thread.Start();
        }

        public void Stop()
        {
            m_running = false;
            // Join returns only once the current tick is done, handlers included.
            m_thread?.Join();
            m_thread = null;
        }

        private void watch()
        {
            MouseButtons buttons = Control.MouseButtons;
            Point place = Control.MousePosition;
            while (m_running)
            {
                Thread.Sleep(10);
                MouseButtons nowButtons = Control.MouseButtons;
                Point nowPlace = Control.MousePosition;
                // Bits set now but not before were pressed: Left held, then Left|Right, gives a
                // down event for Right alone.
                if ((nowButtons & ~buttons) != 0)
                {
                    OnMouseDown?.Invoke(this, new MouseEventArgs(nowButtons & ~buttons, 1, nowPlace.X, nowPlace.Y, 0));
                }
                if ((buttons & ~nowButtons) != 0)
                {
                    OnMouseUp?.Invoke(this, new MouseEventArgs(buttons & ~nowButtons, 1, nowPlace.X, nowPlace.Y, 0));
                }
                if (nowPlace != place)
                {
                    // Move carries the buttons still held, which SHPickObjects uses to tell a drag
                    // from clicks.
                    OnMouseMove?.Invoke(this, new MouseEventArgs(nowButtons, 0, nowPlace.X, nowPlace.Y, 0));
                }
                buttons = nowButtons;
                place = nowPlace;
            }
        }
    }
}
