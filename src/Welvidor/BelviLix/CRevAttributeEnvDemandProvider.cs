/*
 * Each demand reads one attribute type from the command type or its bases, and falls back to a
 * default when none carries it: view checking not ignored, no valid view types, no dataset and no
 * work plane.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Interfaces;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Reads a command's environment demands from the ARev* attributes on its type, inherited ones
    /// included, so a subclass's own attribute replaces its base class's.
    /// </summary>
    public class CRevAttributeEnvDemandProvider : IRevEnvironmentDemandProvider
    {
        /// <summary>
        /// Rejects a null type here, so the property getters never see one.
        /// </summary>
        public CRevAttributeEnvDemandProvider(Type commandType)
        {
            if (commandType == null)
            {
                throw new ArgumentNullException("commandType");
            }
            m_type = commandType;
        }

        public bool ignoreViewChecking
        {
            get { return attribute<ARevIgnoreViewCheckingAttribute>()?.ignore ?? false; }
        }

        public ViewType[] validViewTypes
        {
            // A missing attribute gives an empty array rather than null.
            get { return attribute<ARevValidViewTypeAttribute>()?.viewTypes ?? new ViewType[0]; }
        }

        public bool datasetDemand
        {
            get { return attribute<ARevDatasetDemandAttribute>()?.demand ?? false; }
        }

        public bool viewWorkPlane
        {
            get { return attribute<ARevViewWorkPlaneAttribute>()?.demand ?? false; }
        }

        private T attribute<T>() where T : Attribute
        {
            // Null when neither the type nor any base class carries T.
            return m_type.GetCustomAttributes(typeof(T), true).Cast<T>().FirstOrDefault();
        }

        private readonly Type m_type;
    }
}
