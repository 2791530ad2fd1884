using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Interop.SerializeXml;
using Welvidor.BelviLix.ViewModels;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// Gives the views the user ticks a level of detail (LOD). The ticked views are kept for the
    /// next time in the user's LOD view selections file.
    /// </summary>
    public class LodSelection
    {
        public LodSelection(UIApplication uiApp)
        {
            m_uiApp = uiApp;
        }

        /// <summary>
        /// The file that keeps the views last ticked.
        /// </summary>
        public static string selectionsFile
        {
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelviLix", "LODViewSelections.xml"); }
        }

        /// <summary>
        /// False when the user cancels or ticks no view.
        /// </summary>
        public bool Do()
        {
            Document doc = m_uiApp.ActiveUIDocument.Document;
            LodSelectionVM vm = new LodSelectionVM(doc, CRevSerializeXmlBase.load<CRevLODViewSelections>(selectionsFile));
            if (!showWindow(vm))
            {
                return false;
            }
            return apply(doc, vm);
        }

        /// <summary>
        /// Sets the chosen level of detail on the ticked views and keeps them as the selection.
        /// </summary>
        internal static bool apply(Document doc, LodSelectionVM vm)
        {
            CRevLODViewSelections selections = new CRevLODViewSelections { SelectedViews = vm.Views.Where(v => v.IsSelected).ToList() };
            if (selections.SelectedViews.Count == 0)
            {
                return false;
            }
            using (Transaction t = new Transaction(doc, CRevString.localStr(73040, "LOD selection")))
            {
                t.Start();
                foreach (var item in selections.SelectedViews)
                {
                    ((View)doc.GetElement(new ElementId(item.Id))).DetailLevel = (ViewDetailLevel)vm.SelectedDetailLevel.Id;
                }
                t.Commit();
            }
            selections.save(selectionsFile);
            return true;
        }

        private static bool showWindow(LodSelectionVM vm)
        {
            return WindowManager.Instance.ShowWindow(new LodSelectionWindow(), vm, sm_vmId, true);
        }

        private static readonly string sm_vmId = Guid.NewGuid().ToString();

        private readonly UIApplication m_uiApp;
    }
}
