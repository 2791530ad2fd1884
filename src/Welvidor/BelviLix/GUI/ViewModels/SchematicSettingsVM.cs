using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.GUI.Utility;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.GUI.ViewModels
{
    /// <summary>
    /// The schematic settings window: the project's parameter mappings, and their editor, which
    /// offers the categories and parameters of the model's placed elements and the parameters of
    /// the schematic symbols. A mapping may not write the target of another mapping of a shared
    /// category.
    /// </summary>
    public class SchematicSettingsVM : WindowVM
    {
        public SchematicSettingsVM(Document document)
        {
            m_document = document;
            List<Element> elements = new FilteredElementCollector(document).WhereElementIsNotElementType().Where(e => e.Category != null && !(e is View)).ToList();
            List<Element> symbols = elements.Where(CRevSchematicLink.isSymbol).ToList();
            List<Element> models = elements.Where(e => !e.ViewSpecific && e.Location != null && e.Category.CategoryType == CategoryType.Model && !CRevSchematicLink.isSymbol(e)).ToList();
            List<SimpleItemVM> categories = models.GroupBy(e => ElemId.GetValue(e.Category.Id)).Select(g => (SimpleItemVM)new CRevCategoryItemVM(g.First().Category.Name, g.Key)).OrderBy(c => c).ToList();
            ParameterSelectionVM modelParameters = new ParameterSelectionVM(parametersOf(models));
            ParameterSelectionVM schematicParameters = new ParameterSelectionVM(parametersOf(symbols));
            Editor = new ParameterMappingEditVM(new CRevMultiSelListCollectionView<SimpleItemVM>(categories), modelParameters, schematicParameters, mappingToEdit);
            Editor.CommitFunc = commit;
            Mappings = new ObservableCollection<ParameterMapItemVM>(CRevSchematicSettings.read(document));
            foreach (ParameterMapItemVM mapping in Mappings)
            {
                // A mapping read from the project takes the listed parameters, which tell their storage type.
                mapping.LocalParameter = listed(modelParameters, mapping.LocalParameter);
                mapping.RemoteParameter = listed(schematicParameters, mapping.RemoteParameter);
            }
            NewCommand = new RelayCommand(p => Editor.Open(MapItemEditMode.New));
            CopyCommand = new RelayCommand(p => Editor.Open(MapItemEditMode.NewCopy), p => SelectedMapping != null);
            EditCommand = new RelayCommand(p => Editor.Open(MapItemEditMode.Edit), p => SelectedMapping != null);
            DeleteCommand = new RelayCommand(p => Mappings.Remove(SelectedMapping), p => SelectedMapping != null);
        }

        public ObservableCollection<ParameterMapItemVM> Mappings { get; private set; }

        public ParameterMapItemVM SelectedMapping { get => PropertyValue(() => SelectedMapping); set => SetPropertyValue(() => SelectedMapping, value); }

        public ParameterMappingEditVM Editor { get; private set; }

        public RelayCommand NewCommand { get; private set; }

        public RelayCommand CopyCommand { get; private set; }

        public RelayCommand EditCommand { get; private set; }

        public RelayCommand DeleteCommand { get; private set; }

        /// <summary>
        /// Keeps the mappings in the project; false when it lacks the parameter that keeps them.
        /// </summary>
        public bool save()
        {
            return CRevSchematicSettings.write(m_document, Mappings);
        }

        /// <summary>
        /// The mapping the editor opens: the selected one to edit, a copy of it, or a new one; the
        /// parameter lists tick its parameters alone.
        /// </summary>
        private ParameterMapItemVM mappingToEdit(bool edit)
        {
            ParameterMapItemVM mapping = edit ? SelectedMapping : Editor.Mode == MapItemEditMode.NewCopy && SelectedMapping != null ? (ParameterMapItemVM)SelectedMapping.Clone() : new ParameterMapItemVM();
            // A tick changes the editor's mapping, so a blank one takes the changes until the editor opens the mapping.
            Editor.Mapping = new ParameterMapItemVM();
            tick(Editor.ModelParameters, mapping?.LocalParameter);
            tick(Editor.SchematicParameters, mapping?.RemoteParameter);
            return mapping;
        }

        /// <summary>
        /// Ticks the list's item of the parameter and unticks the others.
        /// </summary>
        private void tick(ParameterSelectionVM parameters, CRevParameterItemVM parameter)
        {
            parameters.ParameterListVm.Items.ForEach(p => p.IsActive = false);
            parameters.ParameterListVm.Items.ForEach(p => p.IsActive = parameter != null && p.IdentifierString == parameter.IdentifierString && p.IsInstance == parameter.IsInstance);
        }

        /// <summary>
        /// Takes an accepted new mapping into the list and selects it; refuses one whose target
        /// another mapping of a shared category writes.
        /// </summary>
        private bool commit(bool accepted)
        {
            ParameterMapItemVM mapping = Editor.Mapping;
            if (!accepted)
            {
                return true;
            }
            if (Mappings.Any(m => m != mapping && m.HasCategoryMatch(mapping) && targetOf(m) == targetOf(mapping)))
            {
                return false;
            }
            if (!Mappings.Contains(mapping))
            {
                Mappings.Add(mapping);
            }
            SelectedMapping = mapping;
            return true;
        }

        private static string targetOf(ParameterMapItemVM mapping)
        {
            mapping.GetParameterIds(out string source, out string target);
            return target;
        }

        private static CRevParameterItemVM listed(ParameterSelectionVM parameters, CRevParameterItemVM parameter)
        {
            return parameters.ParameterListVm.Items.FirstOrDefault(p => p.IdentifierString == parameter.IdentifierString && p.IsInstance == parameter.IsInstance) ?? parameter;
        }

        /// <summary>
        /// The parameters of the elements and of their types, each once, by name; the link
        /// parameter left out.
        /// </summary>
        private List<CRevParameterItemVM> parametersOf(List<Element> elements)
        {
            string link = CParamDefs.name(CSharedParamId.SchematicLinkParamId);
            IEnumerable<CRevParameterItemVM> instance = elements.SelectMany(e => e.Parameters.Cast<Parameter>()).Select(p => new CRevParameterItemVM(p, true));
            IEnumerable<CRevParameterItemVM> type = elements.Select(e => m_document.GetElement(e.GetTypeId())).Where(t => t != null).Distinct()
                .SelectMany(t => t.Parameters.Cast<Parameter>()).Select(p => new CRevParameterItemVM(p, false));
            return instance.Concat(type).Where(p => p.Text1 != link).GroupBy(p => p.IdentifierString + p.IsInstance).Select(g => g.First()).OrderBy(p => p).ToList();
        }

        private readonly Document m_document;
    }
}
