using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.HVAC
{
    /// <summary>
    /// Numbers the parts of duct or pipe networks: their segments, fittings and accessories get
    /// running numbers from 1 in their Mark, network by network, each walked through its connectors
    /// from the selected element, else from its element of the lowest id.
    /// </summary>
    public class CRevPartNumbering
    {
        public CRevPartNumbering(Document document, Domain domain)
        {
            m_document = document;
            m_domain = domain;
        }

        /// <summary>
        /// Numbers the parts of the networks of the selection, or of all networks when nothing is
        /// selected, in one transaction, and tells how many were numbered. False when there was no
        /// part to number.
        /// </summary>
        public bool number(ICollection<ElementId> selection)
        {
            List<Element> starts = selection.Select(id => m_document.GetElement(id)).Where(e => e != null && connectors(e).Any()).ToList();
            if (starts.Count == 0)
            {
                starts = new FilteredElementCollector(m_document).WhereElementIsNotElementType().Where(e => connectors(e).Any()).OrderBy(e => e.Id.Value).ToList();
            }
            HashSet<long> visited = new HashSet<long>();
            int number = 0;
            using (Transaction transaction = new Transaction(m_document, "Part Numbering"))
            {
                transaction.Start();
                foreach (Element start in starts)
                {
                    Queue<Element> queue = new Queue<Element>();
                    queue.Enqueue(start);
                    while (queue.Count > 0)
                    {
                        Element element = queue.Dequeue();
                        if (!visited.Add(element.Id.Value))
                        {
                            continue;
                        }
                        if (isPart(element))
                        {
                            using (CElementParameters parameters = new CElementParameters(element))
                            {
                                if (parameters.setValue<String>(BuiltInParameter.ALL_MODEL_MARK, (number + 1).ToString()))
                                {
                                    number++;
                                }
                            }
                        }
                        foreach (Connector connector in connectors(element))
                        {
                            foreach (Connector other in connector.AllRefs)
                            {
                                queue.Enqueue(other.Owner);
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            String kind = m_domain == Domain.DomainHvac ? "duct" : "pipe";
            TaskDialog.Show("Part Numbering", number == 0 ? "There are no " + kind + " parts with a Mark to number." : number + " " + kind + " parts numbered from 1 to " + number + ".");
            return number > 0;
        }

        /// <summary>
        /// A segment, fitting or accessory of the network's kind.
        /// </summary>
        private bool isPart(Element element)
        {
            BuiltInCategory? category = element.Category?.BuiltInCategory;
            return m_domain == Domain.DomainHvac
                ? category == BuiltInCategory.OST_DuctCurves || category == BuiltInCategory.OST_FlexDuctCurves || category == BuiltInCategory.OST_DuctFitting || category == BuiltInCategory.OST_DuctAccessory
                : category == BuiltInCategory.OST_PipeCurves || category == BuiltInCategory.OST_FlexPipeCurves || category == BuiltInCategory.OST_PipeFitting || category == BuiltInCategory.OST_PipeAccessory;
        }

        private IEnumerable<Connector> connectors(Element element)
        {
            return ChangeSegmentOffsetElements.connectorsOf(element).Where(c => c.Domain == m_domain);
        }

        private readonly Document m_document;
        private readonly Domain m_domain;
    }
}
