using System;
using System.Runtime.InteropServices;

/// <summary>
/// BelviLix's global helpers; this part holds the ones the connection tools call.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// The text id of the connection wizard's name.
    /// </summary>
    internal const int connectionWizardLngId = 65900;

    /// <summary>
    /// Frees the routes the wizard keeps, if any; a null wizard has none.
    /// </summary>
    internal static unsafe void clearWizardRouteArray(CRouteWizard* wizard)
    {
        if (wizard != null && wizard->routes != null)
        {
            Marshal.FreeHGlobal((IntPtr)wizard->routes->items);
            Marshal.FreeHGlobal((IntPtr)wizard->routes);
            wizard->routes = null;
        }
    }

    /// <summary>
    /// Frees a wide-string array handed over from native memory.
    /// </summary>
    internal static unsafe void destroyWszArray(CWszArray* wszArray)
    {
        Marshal.FreeHGlobal((IntPtr)wszArray);
    }
}
