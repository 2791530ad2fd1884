using System;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// What BelviLix's parts read of the running add-in: Revit's windows, its UI application and the
    /// manager of tasks run on Revit's API thread.
    /// </summary>
    public interface IRevRevitAddIn
    {
        IntPtr WindowHandle { get; }

        IntPtr MsgWindowHandle { get; }

        UIApplication UIApp { get; }

        ExternalTaskManager taskManager { get; }
    }
}
