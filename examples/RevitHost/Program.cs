// The host example: does Revit's part for the BelviLix add-in and no more. It reads the add-in manifest,
// loads the assembly, starts the applications, prints the ribbon, opens a model file, runs commands by
// button name or class name, raises pending external events, saves and shuts down.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        /// <summary>
        /// Returns 2 for a usage error, an unknown argument or a missing view, 1 if any command
        /// failed, and 0 otherwise.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: RevitHost <manifest.addin> [--model file.json] [--view name | --run button-or-class]... [--save [file.json]]");
                return 2;
            }
            // save stays null unless --save is followed by a file name; then doc.Save writes back
            // to the opened file.
            string manifest = args[0], model = null, save = null;
            bool doSave = false;
            // Views to activate and commands to run, in the order given.
            List<(bool view, string name)> runs = new List<(bool, string)>();
            for (int i = 1; i < args.Length; i++)
            {
                // Each flag takes the next argument through ++i, so a flag given last without a
                // value throws IndexOutOfRangeException.
                if (args[i] == "--model") model = args[++i];
                else if (args[i] == "--run") runs.Add((false, args[++i]));
                else if (args[i] == "--view") runs.Add((true, args[++i]));
                else if (args[i] == "--save") { doSave = true; if (i + 1 < args.Length && !args[i + 1].StartsWith("--")) save = args[++i]; }
                else { Console.WriteLine("unknown argument " + args[i]); return 2; }
            }

            // Registered before any add-in starts, so modal forms shown in OnStartup or by a
            // command are answered on Application.Idle.
            Dialogs.AnswerModalForms();
            Application app = new Application();
            UIControlledApplication uic = new UIControlledApplication(app);
            // Entries keep the manifest's order, and each has exactly one non-null member.
            List<(IExternalApplication app, IExternalDBApplication db)> started = Start(manifest, uic);
            // Raised only after every OnStartup has run, so handlers subscribed there receive it.
            app.RaiseApplicationInitialized();
            // Besides printing, this fills s_buttons, which Run falls back on; it must come before
            // any command runs.
            PrintRibbon(uic);

            int failures = 0;
            if (model != null)
            {
                UIApplication uiApp = uic.UIApplication;
                // Opening also activates the document, so the view switch and Run can reach it
                // through ActiveUIDocument.
                Document doc = uiApp.OpenAndActivateDocument(model).Document;
                Console.WriteLine($"Opened {doc.Title}: {new FilteredElementCollector(doc).GetElementCount()} elements, active view \"{doc.ActiveView?.Name}\" ({doc.ActiveView?.ViewType})");
                // Subscribed after opening, so loading the model prints nothing; every later
                // transaction's changes are printed.
                app.DocumentChanged += (s, e) => PrintChanges(e);
                foreach (var run in runs)
                {
                    if (run.view)
                    {
                        // The first view whose name matches exactly, case-sensitive.
                        View view = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().FirstOrDefault(v => v.Name == run.name);
                        // Returns straight away, with no save, no close and no OnShutdown for the
                        // add-ins.
                        if (view == null) { Console.WriteLine("No view " + run.name); return 2; }
                        uiApp.ActiveUIDocument.ActiveView = view;
                        Console.WriteLine($"Active view \"{view.Name}\" ({view.ViewType})");
                        continue;
                    }
                    // Each add-in object, application or DB application, is passed so Run can
                    // search its assembly for the command class.
                    Result r = Run(uiApp, run.name, started.Select(a => a.app ?? (object)a.db).ToList());
                    if (r == Result.Failed) failures++;
                    // Idling is raised after each command, so work left for idle time runs before
                    // the next run.
                    uiApp.RaiseIdling();
                }
                if (doSave)
                {
                    // With a file name, SaveAs writes there; otherwise Save writes to the file
                    // that was opened.
                    if (save != null) doc.SaveAs(save); else doc.Save();
                    Console.WriteLine("Saved " + doc.PathName);
                }
                // Closes without saving, so only an explicit --save keeps the changes.
                doc.Close(false);
            }
            // Add-ins are shut down in manifest order, also when no model was given.
            foreach (var a in started)
            {
                if (a.app != null) Console.WriteLine("OnShutdown: " + a.app.OnShutdown(uic));
                if (a.db != null) Console.WriteLine("OnShutdown (DB): " + a.db.OnShutdown(uic.ControlledApplication));
            }
            // A command that threw, or that couldn't be found or made, counts as Failed here.
            return failures == 0 ? 0 : 1;
        }

        /// <summary>Loads each add-in of the manifest and calls its OnStartup, as Revit does.</summary>
        private static List<(IExternalApplication, IExternalDBApplication)> Start(string manifest, UIControlledApplication uic)
        {
            var started = new List<(IExternalApplication, IExternalDBApplication)>();
            // Assembly paths in the manifest are resolved from the manifest's folder, not the
            // working directory.
            string folder = Path.GetDirectoryName(Path.GetFullPath(manifest));
            // Only AddIn elements directly under the root are read. Any Type other than
            // Application or DBApplication is instantiated but neither started nor recorded.
            foreach (XElement addIn in XDocument.Load(manifest).Root.Elements("AddIn"))
            {
                string type = (string)addIn.Attribute("Type");
                string asmPath = Path.Combine(folder, (string)addIn.Element("Assembly"));
                Assembly asm = Assembly.LoadFrom(asmPath);
                // Mono sets up the add-in's types first, as far as they load: a command whose window
                // field's type derives from one that can't load (WPF) then loads and runs up to its window.
                try { asm.GetTypes(); } catch (ReflectionTypeLoadException) { }
                // The class name must match exactly; a null result means no such class, hence the
                // throw.
                object instance = asm.CreateInstance((string)addIn.Element("FullClassName"), false);
                if (instance == null) throw new InvalidOperationException("No class " + (string)addIn.Element("FullClassName") + " in " + asmPath);
                if (type == "Application")
                {
                    IExternalApplication a = (IExternalApplication)instance;
                    // The OnStartup result is only printed; an add-in that returns Failed is still
                    // kept and later shut down.
                    Console.WriteLine($"OnStartup {addIn.Element("Name").Value}: {a.OnStartup(uic)}");
                    started.Add((a, null));
                }
                else if (type == "DBApplication")
                {
                    IExternalDBApplication a = (IExternalDBApplication)instance;
                    Console.WriteLine($"OnStartup {addIn.Element("Name").Value}: {a.OnStartup(uic.ControlledApplication)}");
                    started.Add((null, a));
                }
            }
            return started;
        }

        private static void PrintRibbon(UIControlledApplication uic)
        {
            Console.WriteLine("Ribbon:");
            foreach (string tab in uic.GetRibbonTabs())
            {
                List<RibbonPanel> panels = uic.GetRibbonPanels(tab);
                // A tab without panels isn't printed.
                if (panels.Count == 0) continue;
                Console.WriteLine("  Tab " + tab);
                foreach (RibbonPanel panel in panels)
                {
                    Console.WriteLine("    Panel " + panel.Name);
                    foreach (RibbonItem item in panel.GetItems())
                    {
                        PushButton b = item as PushButton;
                        if (b != null) s_buttons.Add(b);
                        // Prints, for example, "[Text] Name -> Class (disabled)", with the class
                        // only for push buttons.
                        Console.WriteLine($"      [{item.ItemText}] {item.Name}{(b != null ? " -> " + b.ClassName : "")}{(item.Enabled ? "" : " (disabled)")}");
                    }
                }
            }
        }

        /// <summary>Runs a command as Revit does when its button is pressed: by button name or text, or by class.</summary>
        private static Result Run(UIApplication uiApp, string name, List<object> addIns)
        {
            // A class in the started add-ins' assemblies, found by Name or FullName, is tried
            // first. Only then is a button's Name or ItemText tried, so a class wins over a button
            // with the same name.
            string className = null;
            Assembly asm = null;
            string loadError = null;
            foreach (object a in addIns)
            {
                Type[] types;
                try { types = a.GetType().Assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e)
                {
                    // When some types fail to load, the ones that did load are still searched.
                    types = e.Types.Where(x => x != null).ToArray();
                    // A class whose field is of a type Mono can't load (WPF) is left out; its loader exception tells why.
                    loadError = loadError ?? e.LoaderExceptions.FirstOrDefault(l => l != null && l.Message.Contains("." + name + ":"))?.Message;
                }
                // Any type with that name is taken; it must implement IExternalCommand for the
                // cast below.
                Type t = types.FirstOrDefault(x => x.Name == name || x.FullName == name);
                if (t != null) { className = t.FullName; asm = t.Assembly; break; }
            }
            if (className == null)
            {
                PushButton button = s_buttons.FirstOrDefault(b => b.Name == name || b.ItemText == name);
                if (button == null) { Console.WriteLine("No button or command class " + name + (loadError == null ? "" : "; it can't load: " + loadError)); return Result.Failed; }
                className = button.ClassName;
                // The button's AssemblyName is loaded as a path.
                asm = Assembly.LoadFrom(button.AssemblyName);
            }
            IExternalCommand command;
            // MissingMethodException, for example a class without a public parameterless
            // constructor, makes the run Failed rather than ending the host.
            try { command = (IExternalCommand)asm.CreateInstance(className); }
            catch (MissingMethodException e) { Console.WriteLine("Command class " + className + " can't be made: " + e.Message); return Result.Failed; }
            Console.WriteLine($"Run {className} in view \"{uiApp.ActiveUIDocument.Document.ActiveView?.Name}\"");
            // The command may set message through ref; it is printed only when not empty.
            string message = "";
            Result result;
            try
            {
                result = command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
            }
            catch (Exception e)
            {
                // Revit catches what a command throws and reports it.
                Console.WriteLine("  command threw " + e);
                // A command that throws counts as Failed, with the exception's message as its
                // message.
                result = Result.Failed;
                message = e.Message;
            }
            Console.WriteLine($"  Result: {result}{(string.IsNullOrEmpty(message) ? "" : ", message: " + message)}");
            return result;
        }

        /// <summary>
        /// Filled by PrintRibbon and searched by Run for names no add-in class matches.
        /// </summary>
        private static readonly List<PushButton> s_buttons = new List<PushButton>();

        /// <summary>
        /// Each printed line is tagged with the change's transaction names joined by commas.
        /// </summary>
        private static void PrintChanges(DocumentChangedEventArgs e)
        {
            Document doc = e.GetDocument();
            string names = string.Join(", ", e.GetTransactionNames());
            foreach (ElementId id in e.GetAddedElementIds()) Console.WriteLine($"  [{names}] added {doc.GetElement(id)}");
            foreach (ElementId id in e.GetModifiedElementIds()) Console.WriteLine($"  [{names}] modified {doc.GetElement(id)}");
            // Deleted elements are no longer in the document, so only their ids are printed.
            foreach (ElementId id in e.GetDeletedElementIds()) Console.WriteLine($"  [{names}] deleted element {id}");
        }
    }
}
