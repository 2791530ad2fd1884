using System.Collections.Generic;
using Welvidor.BelviLix.Common.Data;
using Welvidor.BelviLix.GUI.Interop;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Base of the connection tools that connect devices to the network: the hosts the user picks,
    /// in native memory, the 3D preview beside the tool's window and the tool's settings, the
    /// elbow angles it connects with.
    /// </summary>
    public abstract class CExtSpecialConnections : CExtConnectionBase
    {
        /// <summary>
        /// What the tool's window asks the command's loop to do.
        /// </summary>
        public enum StandardCommandEvents
        {
            none,
            confChanged,
            angleChanged,
            viewChanged,
            previewLoaded
        }

        protected unsafe CConnectionHostArray* m_hostArray;

        protected CRevPreviewControl m_previewController;

        /// <summary>
        /// The elbow angles, in degrees, the tool offers while the document keeps no settings.
        /// </summary>
        protected abstract List<double> defaultStandardAngles { get; }

        protected abstract ConnectionToolSettings connectionSettings { get; set; }

        /// <summary>
        /// The run frees the hosts right after the routes; the field forgets them, so that they are
        /// not freed again.
        /// </summary>
        protected override unsafe void clearRouteArray()
        {
            base.clearRouteArray();
            m_hostArray = null;
        }
    }
}
