/*
 * Builds the view manager's top-level view model: it loads project views, scope boxes, phases,
 * phase filters, view types, levels and column settings into shared StaticData lists, then makes
 * one tab from each ViewManagerBaseVm subclass in the assembly that carries ViewManagerAtrribute.
 * Create is the only way in, since the constructor is private. SelectedItem tracks the active tab
 * and resets the grid of the tab being left. Column settings are copied once from an embedded
 * resource to a file under the user's TEMP folder and read back from there.
 */
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.ViewModels;
using NorroVan.Models;
using NorroVan.Models.ViewManager;
using NorroVan.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NorroVan.ViewModels.ViewManager
{
    public class ViewManagerVm : BelviLix.Plugins.Features1.UI.Models.NotifyPropertyChanged
    {
        private ViewManagerMainInfo selectedItem;
        private List<ViewManagerMainInfo> datas = new List<ViewManagerMainInfo>();

        private ViewManagerVm()
        {
        }


        public static ViewManagerVm Create(Document doc)
        {
            // Static lists are filled first so they are ready before any tab is created or
            // initialised.
            InitData(doc);
            MessageHandle.Clear();
            var vm = new ViewManagerVm();
            var parentType = typeof(ViewManagerBaseVm);
            var assembly = parentType.Assembly;

            var types = assembly.GetTypes();
            foreach (var type in types)
            {
                // Tabs appear in the order GetTypes returns the types, which reflection does not
                // guarantee; subclasses without the attribute are skipped.
                if (type.IsSubclassOf(parentType))
                {
                    var extraInfo = type.GetCustomAttribute<ViewManagerAtrribute>();
                    if (extraInfo != null)
                    {
                        var baseVm = Activator.CreateInstance(type) as ViewManagerBaseVm;
                        baseVm.Doc = doc;
                        // The resource key is the tab name without spaces, so "Drafting Views"
                        // looks up "ViewManagerTabTitleDraftingViews"; a missing key yields a null
                        // name.
                        extraInfo.Name = NorroVanRes.ResourceManager.GetString("ViewManagerTabTitle" + extraInfo.Name.Replace(" ", ""));
                        baseVm.InitDatas(null);
                        vm.Datas.Add(new ViewManagerMainInfo()
                        {
                            ExtraInfo = extraInfo,
                            BaseVm = baseVm,
                        });
                    }

                }
            }
            MessageHandle.Register(MessageEnum.UpdateEditStatus, new Action<ViewManagerBaseModel, bool>((model, b) =>
            {
                // Edit status is recomputed from the model itself; the bool argument is not used.
                model.IsEdited = model.IsExistEdited();
            }));
            return vm;
        }
        public List<ViewManagerMainInfo> Datas { get => datas; set { datas = value; OnPropertyChanged(nameof(Datas)); } }
        public ViewManagerMainInfo SelectedItem
        {
            get
            {
                // Defaults lazily to the first tab; stays null when no tab was found.
                if (selectedItem == null)
                {
                    selectedItem = Datas.FirstOrDefault();
                }
                return selectedItem;
            }
            set
            {
                // Before switching, every row of the tab being left is deselected, and IsRefresh
                // is set false then true so the true assignment is always a change.
                selectedItem?.BaseVm?.DataGridBaseVm?.ShowViewModels?.ToList()?.ForEach(t => t.IsSelected = false);
                if (selectedItem?.BaseVm?.DataGridBaseVm != null)
                {
                    selectedItem.BaseVm.DataGridBaseVm.IsRefresh = false;
                    selectedItem.BaseVm.DataGridBaseVm.IsRefresh = true;
                }
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Expects the dialog Window as the parameter; a new command object is made on each read.
        /// </summary>
        public RelayCommand SaveCommand => new RelayCommand(param =>
        {
            (param as System.Windows.Window).DialogResult = true;
        });
        public RelayCommand CloseCommand => new RelayCommand(param =>
        {
            if (param is System.Windows.Window)
            {
                (param as System.Windows.Window).DialogResult = false;
            }
        });
        private static void InitData(Document doc)
        {
            List<SimpleItemData<View>> templates = doc.GetElements<View>(BuiltInCategory.OST_Views, false).Select(t => new SimpleItemData<View>(t)).ToList();
            StaticData.ViewTemplates = templates.OrderBy(m => m.Data?.Name).ToList();
            // Each list that gets a "None" item puts it at index 0 with null Data; the tab classes
            // look it up by Data == null.
            StaticData.ViewTemplates.Insert(0, new SimpleItemData<View>(null) { Text1 = NorroVanRes.UI_Value_None });

            var dependents = doc.GetElements<Element>(BuiltInCategory.OST_VolumeOfInterest, false).Select(t => new SimpleItemData<Element>(t)).ToList();
            StaticData.ScopeBoxs = dependents.OrderBy(m => m.Data?.Name).ToList();
            StaticData.ScopeBoxs.Insert(0, new SimpleItemData<Element>(null) { Text1 = NorroVanRes.UI_Value_None });

            List<SimpleItemData<Phase>> phases = doc.GetElements<Phase>(BuiltInCategory.OST_Phases, false).Select(t => new SimpleItemData<Phase>(t)).ToList();
            // Phases are ordered by sequence number and get no "None" item, so LastOrDefault in
            // the tabs picks the last phase in sequence.
            StaticData.Phases = phases.OrderBy(m => m.Data.GetParameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger()).ToList();

            List<SimpleItemData<PhaseFilter>> phaseFilters = doc.GetElements<PhaseFilter>().Select(t => new SimpleItemData<PhaseFilter>(t)).ToList();
            StaticData.PhaseFilters = phaseFilters.OrderBy(m => m.Data?.Name).ToList();
            StaticData.PhaseFilters.Insert(0, new SimpleItemData<PhaseFilter>(null) { Text1 = NorroVanRes.UI_Value_None });

            List<SimpleItemData<ViewFamilyType>> viewTypes = doc.GetElements<ViewFamilyType>().Select(t => new SimpleItemData<ViewFamilyType>(t)).ToList();
            StaticData.ViewTypes = viewTypes.OrderBy(m => m.Data?.Name).ToList();
            var levels = doc.GetElements<Level>();
            StaticData.Levels = levels.OrderBy(m => m?.Name).ToList();

            try
            {
                // The config is kept in the user's TEMP folder, under BelviLix\Configs.
                var docPath = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User);
                var path = Path.Combine(docPath, "BelviLix\\Configs");
                // If the TEMP variable is unset, Path.Combine throws here and nothing below runs.
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                var file = Path.Combine(path, "ViewManagerConfigs.json");
                // The embedded default is written only when no file exists, so an existing file,
                // edited or not, is kept and read as is.
                if (!File.Exists(file))
                {
                    var json = GetViewManagerJson();
                    if (!string.IsNullOrEmpty(json))
                    {
                        File.AppendAllText(file, json);
                    }
                }
                // A parse failure, like any failure in this block, is caught and leaves
                // AllColumnInfos as it was.
                StaticData.AllColumnInfos = JsonHelper.JsonToObject<List<ViewManagerConlumnInfo>>(File.ReadAllText(file));
            }
            catch (Exception) { }
        }

        private static string GetViewManagerJson()
        {
            var assembly = typeof(ViewManagerVm).Assembly;
            // A missing resource gives a null stream, which makes the StreamReader constructor
            // throw; the catch in InitData absorbs that.
            using (Stream s = assembly.GetManifestResourceStream("NorroVan.ViewManagerConfigs.json"))
            using (StreamReader sr = new StreamReader(s))
            {
                return sr.ReadToEnd();
            }
        }

    }
}
