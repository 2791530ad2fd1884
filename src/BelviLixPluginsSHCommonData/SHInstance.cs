using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// A placed support or hanger: its number parameters, what it is tied to, and the MEP elements
    /// it carries by unique id, the first being the one it was placed on (its reference).
    /// </summary>
    public class SHInstance
    {
        private readonly FamilyInstance m_instance;
        private readonly List<string> m_mepIds;

        public SHInstance(FamilyInstance instance, List<string> mepIds)
        {
            m_instance = instance;
            m_mepIds = mepIds;
        }

        public SHInstanceData InstanceData { get; } = new SHInstanceData();

        /// <summary>
        /// The support's number parameters (its own, else its type's) by name.
        /// </summary>
        public Dictionary<string, double> GetAllParameters()
        {
            IEnumerable<Parameter> parameters = (m_instance.Symbol?.Parameters ?? Enumerable.Empty<Parameter>()).Concat(m_instance.Parameters);
            Dictionary<string, double> values = new Dictionary<string, double>();
            foreach (Parameter p in parameters.Where(p => p.StorageType == StorageType.Double))
            {
                values[p.Definition.Name] = p.AsDouble();
            }
            return values;
        }

        public List<string> GetAllMEPIdsExceptReferenceMEP()
        {
            return m_mepIds.Skip(1).ToList();
        }

        /// <summary>
        /// The support's unique id.
        /// </summary>
        public string InstanceID => m_instance.UniqueId;

        public FamilyInstance Instance => m_instance;

        public SHFamilyProperty FamilyData => m_familyData ?? (m_familyData = new SHFamilyProperty(m_instance));

        public string GetFamilyName()
        {
            return m_instance.Symbol?.FamilyName;
        }

        public string GetFamilySymbolName()
        {
            return m_instance.Symbol?.Name;
        }

        /// <summary>
        /// The first part of a support assembly of its document.
        /// </summary>
        public bool IsAssemblyRootPart()
        {
            return BelviLixPluginsSHInteraction.SHInstanceDB.getAllAssemblySH(m_instance.Document.GetHashCode()).Any(a => a.FirstOrDefault() == InstanceID);
        }

        private SHFamilyProperty m_familyData;
    }
}
