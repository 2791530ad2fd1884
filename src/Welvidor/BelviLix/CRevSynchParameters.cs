using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Synchronizes the object parameters of the host project with its linked projects by the shared
    /// parameters: an object of the host (a selected one, else each) takes, from the linked object of
    /// its category at the same place, the value of each shared parameter the two have.
    /// </summary>
    public class CRevSynchParameters
    {
        public CRevSynchParameters(UIDocument uiDocument)
        {
            m_uiDocument = uiDocument;
        }

        /// <summary>
        /// Synchronizes in one transaction and tells how many values of how many objects changed.
        /// </summary>
        public void run()
        {
            Document document = m_uiDocument.Document;
            List<RevitLinkInstance> links = new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                .Where(l => l.GetLinkDocument() != null).ToList();
            if (links.Count == 0)
            {
                TaskDialog.Show("Synch Parameters", "The project has no loaded links to synchronize with.");
                return;
            }
            List<FamilyInstance> objects = m_uiDocument.Selection.GetElementIds().Select(id => document.GetElement(id)).OfType<FamilyInstance>().ToList();
            if (objects.Count == 0)
            {
                objects = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            }
            int values = 0, synchronized = 0;
            using (Transaction transaction = new Transaction(document, "Synch Parameters"))
            {
                transaction.Start();
                foreach (FamilyInstance instance in objects)
                {
                    FamilyInstance linked = links.Select(l => counterpart(instance, l)).FirstOrDefault(e => e != null);
                    int changed = linked == null ? 0 : copySharedValues(linked, instance);
                    values += changed;
                    synchronized += changed > 0 ? 1 : 0;
                }
                transaction.Commit();
            }
            TaskDialog.Show("Synch Parameters", values + " values of " + synchronized + " objects synchronized from the links.");
        }

        /// <summary>
        /// The object of the link of the instance's category at the instance's place.
        /// </summary>
        private static FamilyInstance counterpart(FamilyInstance instance, RevitLinkInstance link)
        {
            XYZ point = (instance.Location as LocationPoint)?.Point;
            if (point == null)
            {
                return null;
            }
            Transform transform = link.GetTotalTransform();
            return new FilteredElementCollector(link.GetLinkDocument()).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .FirstOrDefault(e => e.Category?.Id == instance.Category?.Id && e.Location is LocationPoint lp && transform.OfPoint(lp.Point).IsAlmostEqualTo(point));
        }

        /// <summary>
        /// Gives the target each value of a shared parameter of the source that differs from its own;
        /// returns how many it took.
        /// </summary>
        private static int copySharedValues(Element source, Element target)
        {
            int changed = 0;
            foreach (Parameter parameter in target.Parameters.Cast<Parameter>().Where(p => p.IsShared && !p.IsReadOnly))
            {
                Parameter value = source.get_Parameter(parameter.GUID);
                if (value == null || !value.HasValue || value.StorageType != parameter.StorageType)
                {
                    continue;
                }
                switch (parameter.StorageType)
                {
                    case StorageType.String:
                        changed += value.AsString() != parameter.AsString() && parameter.Set(value.AsString()) ? 1 : 0;
                        break;
                    case StorageType.Double:
                        changed += value.AsDouble() != parameter.AsDouble() && parameter.Set(value.AsDouble()) ? 1 : 0;
                        break;
                    case StorageType.Integer:
                        changed += value.AsInteger() != parameter.AsInteger() && parameter.Set(value.AsInteger()) ? 1 : 0;
                        break;
                }
            }
            return changed;
        }

        private readonly UIDocument m_uiDocument;
    }
}
