using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// BelviLix's view of an open Revit document, one per document for as long as it is open; get
    /// makes it on first use and close forgets it when Revit closes the document.
    /// </summary>
    public class CRevDocument
    {
        public static CRevDocument get(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            CRevDocument rdoc;
            if (!sm_documents.TryGetValue(document.GetHashCode(), out rdoc) || rdoc.document != document)
            {
                rdoc = new CRevDocument(document);
                sm_documents[document.GetHashCode()] = rdoc;
            }
            return rdoc;
        }

        /// <summary>
        /// Called with the id Revit reports when the document has closed.
        /// </summary>
        public static unsafe void close(int documentId)
        {
            CRevDocument rdoc;
            if (sm_documents.TryGetValue(documentId, out rdoc))
            {
                CMrvProject.Delete(rdoc.m_datasetProject);
                sm_documents.Remove(documentId);
            }
        }

        public Document document
        {
            get { return m_document; }
        }

        /// <summary>
        /// Whether the document holds an element of the id.
        /// </summary>
        public bool isValidElement(ElementId id)
        {
            return id != null && m_document.GetElement(id) != null;
        }

        /// <summary>
        /// The market area the project is designed for, from Project Information; empty when unset.
        /// </summary>
        public String marketArea
        {
            get
            {
                String area = "";
                if (m_document.ProjectInformation != null)
                {
                    CElementParameters.tryGetValue<String>(m_document.ProjectInformation, CSharedParamId.PROJECT_MARKET_AREA, ref area);
                }
                return area ?? "";
            }
        }

        /// <summary>
        /// Whether the project names the dataset its design data comes from, in Project Information.
        /// </summary>
        public bool datasetSelected
        {
            get
            {
                String dataset = "";
                return m_document.ProjectInformation != null
                    && CElementParameters.tryGetValue<String>(m_document.ProjectInformation, CSharedParamId.PROJECT_DATASET, ref dataset)
                    && !String.IsNullOrEmpty(dataset);
            }
        }

        /// <summary>
        /// The domestic water standard the project is designed by, from Project Information; 0 when unset.
        /// </summary>
        public int domesticWaterStandard
        {
            get { return projectValue(CSharedParamId.PROJECT_DOMESTIC_WATER_STANDARD); }
        }

        /// <summary>
        /// The gas standard the project is designed by, from Project Information; 0 when unset.
        /// </summary>
        public int gasStandard
        {
            get { return projectValue(CSharedParamId.PROJECT_GAS_STANDARD); }
        }

        /// <summary>
        /// The dataset the project names in Project Information, opened on first use and again when
        /// the project names another; null when it names none.
        /// </summary>
        public unsafe CMrvProject* datasetProject()
        {
            String dataset = "";
            if (m_document.ProjectInformation != null)
            {
                CElementParameters.tryGetValue<String>(m_document.ProjectInformation, CSharedParamId.PROJECT_DATASET, ref dataset);
            }
            if (m_datasetProject != null && CMrvProject.name(m_datasetProject) != dataset)
            {
                CMrvProject.Delete(m_datasetProject);
                m_datasetProject = null;
            }
            if (m_datasetProject == null && !String.IsNullOrEmpty(dataset))
            {
                m_datasetProject = CMrvProject.open(dataset);
            }
            return m_datasetProject;
        }

        /// <summary>
        /// The file named after the project with the extension, beside the project's file; in the
        /// temporary folder when the project was never saved.
        /// </summary>
        public String fileBeside(String extension)
        {
            String folder = String.IsNullOrEmpty(m_document.PathName) ? System.IO.Path.GetTempPath() : System.IO.Path.GetDirectoryName(m_document.PathName);
            return System.IO.Path.Combine(folder, m_document.Title + extension);
        }

        /// <summary>
        /// The transaction an add-product command has open on the document, if any.
        /// </summary>
        public Transaction activeTransaction { get; set; }

        private int projectValue(CSharedParamId id)
        {
            int value = 0;
            if (m_document.ProjectInformation != null)
            {
                CElementParameters.tryGetValue<int>(m_document.ProjectInformation, id, ref value);
            }
            return value;
        }

        private CRevDocument(Document document)
        {
            m_document = document;
        }

        private static readonly Dictionary<int, CRevDocument> sm_documents = new Dictionary<int, CRevDocument>();

        private readonly Document m_document;

        private unsafe CMrvProject* m_datasetProject;
    }
}
