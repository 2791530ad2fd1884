/*
 * Builds a two-level checkbox tree from a set of element ids and reads back the ids of the ticked
 * leaves. The constructor turns each id into an element and describes it with filterItem. Elements
 * whose descriptions match under SelectionEqualityComparer share a leaf, and the leaves are then
 * bucketed by category name. Each leaf is labelled by groupText and carries its element ids in
 * Tag. CheckedElementIds flattens the Tags of ticked leaves, so a category item adds no ids of its
 * own.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Element;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// View model of the selection filter: the selected elements grouped by category, and under it
    /// by level, family, type, product class, system, system code, size and user code; a group
    /// stays selected while its box is ticked. All start ticked.
    /// </summary>
    internal class SelectionFilterVM : WindowVM
    {
        public SelectionFilterVM(Document doc, ICollection<ElementId> ids)
        {
            NaturalStringOrderComparer comparer = new NaturalStringOrderComparer();
            // Ids that resolve to no element, and elements without a category, are dropped, so
            // they never reach the tree or the result.
            var groups = ids.Select(doc.GetElement).Where(e => e?.Category != null)
                .Select(e => new { element = e, item = filterItem(e) })
                .GroupBy(x => x.item, x => x.element.Id, new SelectionFilterItem.SelectionEqualityComparer());
            // Categories and leaves use natural order, so "Level 2" sorts before "Level 10".
            foreach (var category in groups.GroupBy(g => g.Key.CategoryName).OrderBy(c => c.Key, comparer))
            {
                TreeItemVM categoryItem = new TreeItemVM(Groups, null, category.Key, null);
                // The sort key is built with a count of zero, so the label without its "(n)"
                // suffix decides the order.
                foreach (var group in category.OrderBy(g => groupText(g.Key, 0), comparer))
                {
                    // The ids are copied to a List<ElementId> because CheckedElementIds casts Tag
                    // back to exactly that type.
                    categoryItem.Nodes.Add(new TreeItemVM(Groups, categoryItem, groupText(group.Key, group.Count()), group.ToList()));
                }
                categoryItem.IsChecked = true;
                Groups.Items.Add(categoryItem);
            }
        }

        public TreeVM Groups { get; } = new TreeVM();

        /// <summary>
        /// The elements of the ticked groups.
        /// </summary>
        public List<ElementId> CheckedElementIds()
        {
            // Only second-level nodes are read, so a leaf's own tick decides whether its ids are
            // returned.
            return Groups.Items.SelectMany(c => c.Nodes).Where(n => n.IsChecked).SelectMany(n => (List<ElementId>)n.Tag).ToList();
        }

        /// <summary>
        /// The item the element is grouped by.
        /// </summary>
        private static SelectionFilterItem filterItem(Element element)
        {
            Document doc = element.Document;
            SelectionFilterItem item = new SelectionFilterItem(new CRevDetailedElement(element));
            item.Level = doc.GetElement(element.LevelId);
            item.Type = doc.GetElement(element.GetTypeId());
            // Family stays null when the type is not a FamilySymbol, and groupText then skips it.
            item.Family = (item.Type as FamilySymbol)?.FamilyName;
            // The text is reset before each read because tryGetValue leaves it unchanged when the
            // parameter is missing. Without the reset, an element lacking a system code would
            // inherit its system name.
            string text = string.Empty;
            CElementParameters.tryGetValue(element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM, ref text);
            // A text parameter can read as null, which becomes empty so that grouping and labels
            // compare empty strings.
            item.System = text ?? string.Empty;
            text = string.Empty;
            CElementParameters.tryGetValue(element, CSharedParamId.ParamSystemTypesCode, ref text);
            item.SystemCode = text ?? string.Empty;
            text = string.Empty;
            CElementParameters.tryGetValue(element, CSharedParamId.PartClassId, ref text);
            item.ProductClass = text ?? string.Empty;
            item.Size = CreateBom.size(element);
            return item;
        }

        private static string groupText(SelectionFilterItem item, int count)
        {
            IEnumerable<string> parts = new[] { item.LevelName, item.Family, item.TypeName, item.ProductClass, item.System, item.SystemCode, item.Size, item.UserCode }
                .Where(p => !string.IsNullOrEmpty(p));
            // For example, "Level 1" and "Pipe Type" with a count of 3 give "Level 1, Pipe Type
            // (3)". Empty parts are skipped, so no doubled commas appear.
            return string.Join(", ", parts) + (count > 0 ? " (" + count + ")" : string.Empty);
        }
    }
}
