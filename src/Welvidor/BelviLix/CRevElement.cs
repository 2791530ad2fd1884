using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Element;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A Revit element as BelviLix handles it: the element, its parameters, whether this user may
    /// edit it and the elements joined to its connectors.
    /// </summary>
    public class CRevElement : IDisposable
    {
        public CRevElement(Autodesk.Revit.DB.Element element)
        {
            this.element = element;
            Parameters = new CElementParameters(element);
        }

        public CRevElement(Document document, ElementId id) : this(document.GetElement(id))
        {
        }

        public Autodesk.Revit.DB.Element element { get; private set; }

        public CElementParameters Parameters { get; private set; }

        public long Id64
        {
            get { return element.Id.Value; }
        }

        public bool PermissionToEdit
        {
            get { return ElementBase.PermissionToEditElement(element.Document, element.Id); }
        }

        /// <summary>
        /// The connectors of a segment or of a family instance with an MEP model; none otherwise.
        /// </summary>
        public static List<Connector> connectors(Autodesk.Revit.DB.Element element)
        {
            ConnectorManager manager = element is MEPCurve curve ? curve.ConnectorManager : (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            return manager == null ? new List<Connector>() : manager.Connectors.Cast<Connector>().ToList();
        }

        /// <summary>
        /// The elements joined to this one's connectors, but the one of the given id.
        /// </summary>
        public List<Autodesk.Revit.DB.Element> neighbourElements(long excludedId)
        {
            return connectors(element).SelectMany(c => c.AllRefs.Cast<Connector>()).Select(c => c.Owner)
                .Where(e => e.Id.Value != excludedId && e.Id != element.Id).Distinct().ToList();
        }

        public CRevEndConnectors endConnectors
        {
            get { return new CRevEndConnectors(element); }
        }

        public long category64
        {
            get { return element.Category?.Id.Value ?? -1; }
        }

        /// <summary>
        /// Whether the element is there: given, and not deleted.
        /// </summary>
        public static explicit operator bool(CRevElement element)
        {
            return element != null && element.element != null && element.element.IsValidObject;
        }

        public void Dispose()
        {
            Parameters.Dispose();
        }
    }
}
