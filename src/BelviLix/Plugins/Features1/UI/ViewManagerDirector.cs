/*
 * Shows the view manager window owned by Revit's main window and, when it returns true, saves
 * every sub view model inside one TransactionGroup. Each sub view's data is saved through
 * DocumentExtension.Invoke under that view's name, its columns are renumbered, and all column
 * settings are then written as JSON to a user temp file before the group is assimilated. Any
 * exception rolls back the whole group and is shown in a task dialog; cancelling the window saves
 * nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.Views.ViewManager;
using NorroVan.Models.ViewManager;
using NorroVan.Utils;
using NorroVan.ViewModels.ViewManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace BelviLix.Plugins.Features1.UI
{
    public class ViewManagerDirector
    {
        public static Action<string> ChangedDatabase { get; set; }
        private UIDocument m_UIDoc;
        public ViewManagerDirector(UIDocument uiDoc, string sConfigPath)
        {
            m_UIDoc = uiDoc;
            // StaticData is shared static state; constructing a director changes the config path
            // for every later reader.
            StaticData.ConfigPath = sConfigPath;
        }

        public void Execute(ExternalEventHelper externalEventHelper)
        {
            var window = new WinViewManagerMain();
            StaticData.MainWindow = window;
            Document doc = m_UIDoc.Document;            

            var vm = ViewManagerVm.Create(m_UIDoc.Document);
            WindowInteropHelper uiHelper = new WindowInteropHelper(window);
            uiHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;

            window.DataContext = vm;
            if (window.ShowDialog() == true)
            {
                using (var trans = new TransactionGroup(m_UIDoc.Document, "View Manager"))
                {
                    trans.Start();
                    try
                    {
                        var listConfig = new List<ViewManagerConlumnInfo>();
                        foreach (var subvm in vm.Datas)
                        {
                            DocumentExtension.Invoke(doc, tr => { subvm.BaseVm.SaveDatas(null); }, subvm.ExtraInfo.Name);
                            // Renumbers columns 1..n in their current Index order, closing gaps:
                            // columns with indices 3, 7, 5 get 1, 3, 2. OrderBy is stable, so
                            // equal indices keep their list order.
                            var columns = subvm.BaseVm.DataGridBaseVm.ColumnInfos.OrderBy(t => t.Index).ToList();
                            for (int i = 0; i < columns.Count; i++)
                            {
                                columns[i].Index = i + 1;
                            }
                            listConfig.AddRange(columns);
                        }
                        // 保存列配置
                        var jsonfile = JsonHelper.ObjectToJson(listConfig);
                        // AppendAllText does not create folders, so TEMP\BelviLix\Configs must
                        // already exist. A failure writing this file also rolls back the model
                        // changes saved above.
                        var temp = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User);
                        var magifolder = Path.Combine(temp, "BelviLix\\Configs");
                        var configFilePath = Path.Combine(magifolder, "ViewManagerConfigs.json");
                        // Delete followed by append replaces the file, so it holds only this run's
                        // settings.
                        if (File.Exists(configFilePath))
                        {
                            File.Delete(configFilePath);
                        }
                        File.AppendAllText(configFilePath, jsonfile);

                        // Assimilate merges the transactions committed inside the group into a
                        // single undo step.
                        trans.Assimilate();
                    }
                    catch (Exception ex)
                    {
                        trans.RollBack();
                        TaskDialog.Show("View Manager", ex.Message);
                    }
                }
            }

        }
    }
}
