using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The legend's columns come from the project's dataset, the file Legend.txt in its folder, a
    /// column a line as in BOM.txt; the first column orders the legend. Without the file the
    /// columns are the type name, the part type and the manufacturer.
    /// </summary>
    public partial class CExtLegendTool
    {
        /// <summary>
        /// Reads the legend's columns from the dataset again.
        /// </summary>
        public static unsafe void updateDataset(CMrvProject* project)
        {
            sm_dataset = project == null ? null : CMrvProject.name(project);
            sm_columns = project == null ? sm_defaults.ToList() : CRevBOM.readColumns(Path.Combine(CMrvProject.folder(project), "Legend.txt"), sm_defaults);
        }

        /// <summary>
        /// Draws the legend of the active view: a row for each family of the instances the view
        /// shows in a status a legend covers, ordered by the first column, in drafting views named
        /// after the view, sm_rowsPerView rows each.
        /// </summary>
        private protected override unsafe bool performCommandTasks()
        {
            CMrvProject* project = m_rdocument.datasetProject();
            if (sm_columns == null || sm_dataset != CMrvProject.name(project))
            {
                updateDataset(project);
            }
            View view = m_document.ActiveView;
            List<Element> instances = new FilteredElementCollector(m_document, view.Id).OfClass(typeof(FamilyInstance)).ToList();
            List<CRevLegendElementType> types = removeDuplicateTypes(typesFromInstances(filterElementsByStatus(instances)));
            if (types.Count == 0)
            {
                TaskDialog.Show("BelviLix", "The view shows nothing for a legend.");
                return false;
            }
            ElementId draftingType = new FilteredElementCollector(m_document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .FirstOrDefault(t => t.ViewFamily == ViewFamily.Drafting)?.Id;
            ElementId textType = new FilteredElementCollector(m_document).OfClass(typeof(TextNoteType)).FirstElementId();
            if (draftingType == null || textType == ElementId.InvalidElementId)
            {
                TaskDialog.Show("BelviLix", "The legend needs a drafting view type and a text type in the project.");
                return false;
            }
            types.Sort(new CRevParameterComparer(sm_columns[0]));
            List<CRevSplitLegendData> legends = new List<CRevSplitLegendData>();
            for (int first = 0; first < types.Count; first += sm_rowsPerView)
            {
                String name = "Legend - " + view.Name + (first == 0 ? "" : " (" + (first / sm_rowsPerView + 1) + ")");
                legends.Add(new CRevSplitLegendData { viewName = name, legendItems = types.Skip(first).Take(sm_rowsPerView).ToList() });
            }
            using (Transaction t = new Transaction(m_document, "Legend Tool"))
            {
                t.Start();
                foreach (CRevSplitLegendData legend in legends)
                {
                    CRevLegendTable.draw(m_document, legend, sm_columns, draftingType, textType);
                }
                t.Commit();
            }
            TaskDialog.Show("BelviLix", types.Count + " legend items drawn in " + String.Join(", ", legends.Select(l => l.viewName)) + ".");
            return true;
        }

        /// <summary>
        /// Whether the legend covers the element: one the active view's phase shows as new,
        /// existing or temporary, or one without phases; in a view without a phase, each.
        /// </summary>
        private bool canUseElementStatusWithLegend(CRevDocument doc, Element elem)
        {
            Parameter phase = doc.document.ActiveView?.get_Parameter(BuiltInParameter.VIEW_PHASE);
            if (phase == null || phase.AsElementId() == ElementId.InvalidElementId)
            {
                return true;
            }
            ElementOnPhaseStatus status = elem.GetPhaseStatus(phase.AsElementId());
            return status == ElementOnPhaseStatus.New || status == ElementOnPhaseStatus.Existing || status == ElementOnPhaseStatus.Temporary
                || status == ElementOnPhaseStatus.NotApplicable;
        }

        private const int sm_rowsPerView = 25;

        private static readonly MrvBOM.CBomProperty[] sm_defaults =
        {
            new MrvBOM.CBomProperty(new MrvProperty.CProperty(CRvtProperty.Id.TypeName), "Type"),
            new MrvBOM.CBomProperty(new MrvProperty.CProperty(CRvtProperty.Id.PartType), "Part Type"),
            new MrvBOM.CBomProperty(new MrvProperty.CProperty(CRvtProperty.Id.Manufacturer), "Manufacturer")
        };

        private static List<MrvBOM.CBomProperty> sm_columns;

        private static String sm_dataset;
    }
}
