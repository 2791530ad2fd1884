using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BelviLix.Tests
{
    /// <summary>Revit's part for a test: a session with a model made from JSON, open and active.</summary>
    internal sealed class Host
    {
        public readonly Application App = new Application();
        public readonly UIControlledApplication UIControlled;
        public readonly UIApplication UIApp;
        public readonly Document Doc;

        /// <summary>Under Mono a class whose field's type derives from the add-in's tool window loads when the tool window,
        /// whose base is WPF's, has failed to load first; then such a command runs up to its window, whichever test starts first.</summary>
        static Host()
        {
            try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Welvidor.BelviLix.BelviLixforRevit).Assembly.GetType("Welvidor.BelviLix.GUI.Views.ToolWindow").TypeHandle); }
            catch (System.Exception) { }
        }

        public Host(string modelJson)
        {
            UIControlled = new UIControlledApplication(App);
            UIApp = UIControlled.UIApplication;
            if (modelJson != null)
            {
                // The model goes through a file, as Revit opens one.
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belvilix-test-" + System.Guid.NewGuid().ToString("N") + ".json");
                System.IO.File.WriteAllText(path, modelJson);
                Doc = UIApp.OpenAndActivateDocument(path).Document;
            }
        }

        public Result Run(IExternalCommand command, out string message)
        {
            message = "";
            return command.Execute(new ExternalCommandData(UIApp), ref message, new ElementSet());
        }

        public T Get<T>(long id) where T : Element => (T)Doc.GetElement(new ElementId(id));

        /// <summary>A small project: levels, a floor plan, a 3D view, a drafting view and two ducts.</summary>
        public const string Project = @"{
  ""activeView"": 20, ""selection"": [100, 101],
  ""elements"": [
    { ""id"": 1, ""class"": ""ProjectInfo"", ""name"": ""Project Information"", ""parameters"": { ""PROJECT_BELVILIX_INSTALLATION_VERSION"": """" } },
    { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
    { ""id"": 16, ""class"": ""ViewFamilyType"", ""name"": ""3D View"", ""props"": { ""viewFamily"": ""ThreeDimensional"" } },
    { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"" } },
    { ""id"": 23, ""class"": ""ViewDrafting"", ""name"": ""Notes"", ""props"": { ""viewType"": ""DraftingView"" } },
    { ""id"": 30, ""class"": ""DuctType"", ""name"": ""Rectangular Duct"" },
    { ""id"": 100, ""class"": ""Duct"", ""type"": 30, ""level"": 10, ""curve"": [[0.0, 0.0, 9.0], [20.0, 0.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 1.0, ""RBS_CURVE_HEIGHT_PARAM"": 0.5 } },
    { ""id"": 101, ""class"": ""Duct"", ""type"": 30, ""level"": 10, ""curve"": [[20.0, 0.0, 9.0], [20.0, 15.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 1.0, ""RBS_CURVE_HEIGHT_PARAM"": 0.5 } }
  ] }";
    }
}
