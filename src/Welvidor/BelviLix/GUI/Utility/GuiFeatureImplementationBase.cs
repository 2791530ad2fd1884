using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.GUI.Utility
{
    /// <summary>
    /// A feature with a window: it runs in the active document, and its main view model's window
    /// keeps its place under the feature's view model id.
    /// </summary>
    public abstract class GuiFeatureImplementationBase
    {
        protected GuiFeatureImplementationBase(UIApplication uiApp)
        {
            UiApplication = uiApp;
        }

        public UIApplication UiApplication { get; private set; }

        public UIDocument UiDocument
        {
            get { return UiApplication.ActiveUIDocument; }
        }

        public Document Document
        {
            get { return UiDocument.Document; }
        }

        public abstract string MainVMIdentifier { get; }

        public abstract bool Do();

        protected WindowConfiguration CreateDefaultWindowConfiguration(WindowVM vm)
        {
            return WindowConfiguration.Create(vm, MainVMIdentifier);
        }
    }
}
