using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The choice of the project's dataset among the datasets available; the one the project names
    /// is chosen at first, else the first.
    /// </summary>
    public class CRevManageDatasetVM : WindowVM
    {
        public CRevManageDatasetVM(Document document)
        {
            m_document = document;
            String current = "";
            if (document.ProjectInformation != null)
            {
                CElementParameters.tryGetValue<String>(document.ProjectInformation, CSharedParamId.PROJECT_DATASET, ref current);
            }
            Datasets = CMrvProject.datasets().Select(name => new SimpleItemVM(name)).ToList();
            SelectedDataset = Datasets.FirstOrDefault(item => item.Text1 == current) ?? Datasets.FirstOrDefault();
        }

        public List<SimpleItemVM> Datasets { get; }

        public SimpleItemVM SelectedDataset
        {
            get => PropertyValue(() => SelectedDataset);
            set => SetPropertyValue(() => SelectedDataset, value);
        }

        /// <summary>
        /// OK: the project names the chosen dataset in Project Information. False, changing nothing,
        /// when none is chosen or the project has no dataset parameter.
        /// </summary>
        public bool apply()
        {
            if (SelectedDataset == null || m_document.ProjectInformation == null)
            {
                return false;
            }
            using (Transaction transaction = new Transaction(m_document, "Manage Dataset"))
            using (CElementParameters parameters = new CElementParameters(m_document.ProjectInformation))
            {
                transaction.Start();
                if (!parameters.setValue<String>(CSharedParamId.PROJECT_DATASET, SelectedDataset.Text1))
                {
                    transaction.RollBack();
                    return false;
                }
                transaction.Commit();
            }
            return true;
        }

        private readonly Document m_document;
    }
}
