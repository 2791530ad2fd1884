using System.IO;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

/// <summary>
/// The part of the native module that manages the dataset's user symbols, in C#.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Manages the user symbols of the dataset, the family files in its folder UserSymbols, over
    /// the parent window: symbols are added from the user's symbol folder (Options) and removed.
    /// </summary>
    internal static unsafe void ManageUserSymbols(CMrvProject* project, HWND__* parent)
    {
        if (project == null)
        {
            TaskDialog.Show("BelviLix", "The project has no dataset. Choose one with Manage Dataset first.");
            return;
        }
        CRevUserSymbolVM vm = new CRevUserSymbolVM(Path.Combine(CMrvProject.folder(project), "UserSymbols"), CMrvAppSettings.read(CMrvAppSettings.Text.ResourceFolder));
        showUserSymbols(vm);
    }

    private static void showUserSymbols(CRevUserSymbolVM vm)
    {
        WindowManager.Instance.ShowWindow(new CRevUserSymbolWindow(), vm, null, true);
    }
}
