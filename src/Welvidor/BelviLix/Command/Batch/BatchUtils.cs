using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix.Command.Batch
{
    /// <summary>
    /// Helpers of batch runs.
    /// </summary>
    public static class BatchUtils
    {
        /// <summary>
        /// The log file of a feature's batch runs, in the user's BelviLix batch folder.
        /// </summary>
        public static string DefaultLogFileLocation(string featureName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Welvidor", "BelviLix", "Batch");
            return Path.Combine(folder, featureName + ".log");
        }

        /// <summary>
        /// The batch configuration file the user's Options name; empty when they name none. The
        /// file names the batch's model files (Document=path, relative to the file's folder) and
        /// the batchable commands the batch manager runs on them (Command=command id), a line each.
        /// </summary>
        public static unsafe String configurationFile()
        {
            CMrvAppSettings* settings = CMrvAppSettings.load(CMrvAppSettings.path);
            try
            {
                return CMrvSettingsText.get(Module1.MC_CONFIG_BATCHFILE(settings));
            }
            finally
            {
                CMrvAppSettings.Delete(settings);
            }
        }

        /// <summary>
        /// The model files of the batch configuration, in order, with full paths.
        /// </summary>
        public static List<String> documents(String configurationFile)
        {
            String folder = Path.GetDirectoryName(Path.GetFullPath(configurationFile));
            return entries(configurationFile, "Document").Select(path => Path.GetFullPath(Path.Combine(folder, path))).ToList();
        }

        /// <summary>
        /// The values of the configuration's lines "name=value" of the name, in order.
        /// </summary>
        private static IEnumerable<String> entries(String configurationFile, String name)
        {
            return File.ReadAllLines(configurationFile).Select(line => line.Trim()).Where(line => line.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .Select(line => line.Substring(name.Length + 1).Trim()).Where(value => value.Length > 0);
        }

        /// <summary>
        /// A new instance of each batchable command the batch configuration names by its command
        /// id, in order; a name that no batchable command has is left out.
        /// </summary>
        public static List<IBatchCommand> commands(String configurationFile)
        {
            Type[] types;
            try
            {
                types = typeof(BatchUtils).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            List<IBatchCommand> commands = new List<IBatchCommand>();
            foreach (String name in entries(configurationFile, "Command"))
            {
                // The attribute is read first: a type that can't load here (a view model without its UI
                // framework) carries none.
                Type type = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(BatchableCommandAttribute), false).Cast<BatchableCommandAttribute>().Any(a => a.commandId.ToString() == name)
                    && typeof(IBatchCommand).IsAssignableFrom(t) && !t.IsAbstract);
                if (type != null)
                {
                    commands.Add((IBatchCommand)Activator.CreateInstance(type));
                }
            }
            return commands;
        }

        /// <summary>
        /// Runs the batch the user's Options name: the work done on each of its model files, with
        /// the file, gives a line of the report shown at the end. Without a batch configuration it
        /// tells so, and false.
        /// </summary>
        public static bool runConfigured(Func<String, List<String>> batch)
        {
            String file = configurationFile();
            if (!File.Exists(file))
            {
                TaskDialog.Show("BelviLix", "There is no batch configuration: name its file in the Options' configuration files.");
                return false;
            }
            TaskDialog.Show("BelviLix", String.Join("\n", batch(file)));
            return true;
        }

        /// <summary>
        /// Does the work on each model file: the document open with that file, else the file opened
        /// for it and closed again after, its changes saved. A line of the report a file.
        /// </summary>
        public static List<String> forEachDocument(Autodesk.Revit.ApplicationServices.Application application, List<String> files, Func<Document, String> work)
        {
            List<String> report = new List<String>();
            foreach (String file in files)
            {
                Document document = application.Documents.Cast<Document>().FirstOrDefault(d => d.PathName == file);
                bool opened = document == null;
                try
                {
                    document = document ?? application.OpenDocumentFile(file);
                    report.Add(Path.GetFileName(file) + ": " + work(document));
                }
                catch (Exception e)
                {
                    report.Add(Path.GetFileName(file) + ": " + e.Message);
                }
                finally
                {
                    if (opened && document != null)
                    {
                        document.Close(true);
                    }
                }
            }
            return report;
        }

        /// <summary>
        /// Runs the commands on each model file, each run written to its command's log file.
        /// </summary>
        public static List<String> run(UIApplication uiApp, List<String> files, List<IBatchCommand> commands)
        {
            return forEachDocument(uiApp.Application, files, document => String.Join("; ", commands.Select(command =>
            {
                BatchCommandContext context = command.GetBatchExecutionContext();
                String message = "this command can't run in a batch";
                Result result = context.command is CExtBaseCommand baseCommand ? baseCommand.runInBatch(uiApp, document, out message) : Result.Failed;
                Directory.CreateDirectory(Path.GetDirectoryName(context.logFile));
                File.AppendAllText(context.logFile, String.Join("\t", DateTime.Now.ToString("s"), document.PathName, CommandIdAttribute.of(context.command.GetType()), result, message) + Environment.NewLine);
                return CommandIdAttribute.of(context.command.GetType()) + " " + result + (message.Length > 0 ? " (" + message + ")" : "");
            })));
        }
    }
}
