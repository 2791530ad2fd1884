/*
 * Adds BelviLix's parameter bindings to a document or removes them. Adding opens every listed
 * shared parameter file and resolves each entry of the fixed table by name, creating it only when
 * no file has it. Each is then bound to its categories, inside one transaction. Removing finds
 * each parameter's definition on the placed elements and removes its binding. The table
 * sm_parameters drives both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// BelviLix's shared parameters in a project: the project parameters on Project Information and
    /// the classification code on the duct and piping system types. Their definitions are taken
    /// from the shared parameter files of the Options, by name; a parameter no file defines is
    /// defined in the first file's BelviLix group.
    /// </summary>
    public class CRevBelviLixOptions
    {
        public CRevBelviLixOptions(Document document, List<String> sharedParameterFiles)
        {
            m_document = document;
            this.sharedParameterFiles = sharedParameterFiles;
        }

        public List<String> sharedParameterFiles { get; }

        /// <summary>
        /// Binds the parameters the project lacks, in one transaction. False when no shared parameter
        /// file can be opened.
        /// </summary>
        public bool addSharedParameters()
        {
            // openFiles switches the application's shared parameter file to each path in turn and
            // restores it afterwards.
            List<DefinitionFile> files = openFiles();
            // When no file could be opened, nothing is bound and no transaction starts.
            if (files.Count == 0)
            {
                return false;
            }
            using (Transaction t = new Transaction(m_document, "Add BelviLix Parameters"))
            {
                t.Start();
                foreach (KeyValuePair<CSharedParamId, BuiltInCategory[]> parameter in sm_parameters)
                {
                    // Files are searched in list order and groups in file order, and the first
                    // definition with the name wins. A name defined in two files is therefore
                    // taken from the earlier one, and it is created in files[0] only when none has
                    // it.
                    Definition definition = files.SelectMany(f => f.Groups).Select(g => g.Definitions.get_Item(CParamDefs.name(parameter.Key))).FirstOrDefault(d => d != null)
                        ?? define(files[0], parameter.Key);
                    CategorySet categories = new CategorySet();
                    foreach (BuiltInCategory category in parameter.Value)
                    {
                        categories.Insert(Category.GetCategory(m_document, category));
                    }
                    // The project information parameters belong to the project, the classification
                    // code to the system types.
                    bool onTypes = parameter.Value[0] != BuiltInCategory.OST_ProjectInformation;
                    // The binding kind follows the first category of the entry. For example,
                    // PROJECT_DATASET maps to OST_ProjectInformation and gets an InstanceBinding,
                    // while maSystemType maps to OST_DuctSystem first and gets a TypeBinding over
                    // both system categories.
                    m_document.ParameterBindings.Insert(definition, onTypes ? new TypeBinding(categories) : new InstanceBinding(categories));
                }
                t.Commit();
            }
            return true;
        }

        /// <summary>
        /// Takes BelviLix's parameters, and the values they hold, off the project in one transaction.
        /// </summary>
        public bool removeSharedParameters()
        {
            // removed turns true once any binding is taken off and stays true for the rest of the
            // loop.
            bool removed = false;
            using (Transaction t = new Transaction(m_document, "Remove BelviLix Parameters"))
            {
                t.Start();
                foreach (CSharedParamId id in sm_parameters.Keys)
                {
                    // The definition is searched first on Project Information, then on the first
                    // element type with a parameter of that name. Matching is by name alone.
                    Definition definition = m_document.ProjectInformation?.LookupParameter(CParamDefs.name(id))?.Definition
                        ?? new FilteredElementCollector(m_document).WhereElementIsElementType().Select(e => e.LookupParameter(CParamDefs.name(id))).FirstOrDefault(p => p != null)?.Definition;
                    // The transaction is committed whether or not any binding was removed.
                    removed |= definition != null && m_document.ParameterBindings.Remove(definition);
                }
                t.Commit();
            }
            return removed;
        }

        private List<DefinitionFile> openFiles()
        {
            List<DefinitionFile> files = new List<DefinitionFile>();
            // OpenSharedParameterFile reads only the file that SharedParametersFilename names.
            // Each path is therefore set in turn, and the user's own setting is saved here to be
            // put back after the loop.
            String current = m_document.Application.SharedParametersFilename;
            foreach (String file in sharedParameterFiles)
            {
                m_document.Application.SharedParametersFilename = file;
                DefinitionFile opened = m_document.Application.OpenSharedParameterFile();
                // A null result, such as a path that cannot be opened, is skipped, so files holds
                // only opened files, in list order.
                if (opened != null)
                {
                    files.Add(opened);
                }
            }
            m_document.Application.SharedParametersFilename = current;
            return files;
        }

        private static Definition define(DefinitionFile file, CSharedParamId id)
        {
            // The BelviLix group is reused when the file already has one, else it is created.
            DefinitionGroup group = file.Groups.get_Item("BelviLix") ?? file.Groups.Create("BelviLix");
            // The domestic water and gas standards are defined as integers; every other parameter
            // is defined as text.
            bool number = id == CSharedParamId.PROJECT_DOMESTIC_WATER_STANDARD || id == CSharedParamId.PROJECT_GAS_STANDARD;
            return group.Definitions.Create(new ExternalDefinitionCreationOptions(CParamDefs.name(id), number ? SpecTypeId.Int.Integer : SpecTypeId.String.Text));
        }

        private static readonly BuiltInCategory[] sm_projectInformation = { BuiltInCategory.OST_ProjectInformation };

        private static readonly BuiltInCategory[] sm_systemTypes = { BuiltInCategory.OST_DuctSystem, BuiltInCategory.OST_PipingSystem };

        /// <summary>
        /// Each key maps to its categories. Because addSharedParameters looks only at the first
        /// category to choose between instance and type binding, an array must not mix Project
        /// Information with system types.
        /// </summary>
        private static readonly Dictionary<CSharedParamId, BuiltInCategory[]> sm_parameters = new Dictionary<CSharedParamId, BuiltInCategory[]>
        {
            [CSharedParamId.PROJECT_BELVILIX_INSTALLATION_VERSION] = sm_projectInformation,
            [CSharedParamId.PROJECT_MARKET_AREA] = sm_projectInformation,
            [CSharedParamId.PROJECT_DATASET] = sm_projectInformation,
            [CSharedParamId.PROJECT_DOMESTIC_WATER_STANDARD] = sm_projectInformation,
            [CSharedParamId.PROJECT_GAS_STANDARD] = sm_projectInformation,
            [CSharedParamId.PROJECT_SETTINGS] = sm_projectInformation,
            [CSharedParamId.PROJECT_SCHEMATIC_SETTINGS] = sm_projectInformation,
            [CSharedParamId.maGlobalClassificationCode] = sm_systemTypes,
            [CSharedParamId.maLocalClassificationCode] = sm_systemTypes,
            [CSharedParamId.maSystemType] = sm_systemTypes,
            [CSharedParamId.maSystemCategory] = sm_systemTypes,
            [CSharedParamId.maAdditionToSystemType] = sm_systemTypes
        };

        private readonly Document m_document;
    }
}
