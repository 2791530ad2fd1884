using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Device groups are groups of devices in the model; symbol groups are groups of symbols drawn
    /// in a view (detail groups).
    /// </summary>
    public static class CRevDeviceGroups
    {
        /// <summary>
        /// The project's symbol groups, or its device groups, by name.
        /// </summary>
        public static List<Group> groups(Document document, bool symbols)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Group)).Cast<Group>()
                .Where(g => g.ViewSpecific == symbols).OrderBy(g => g.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Groups the devices, or symbols, in one transaction. A device given that is in a group, or
        /// a group given, updates that group: the group is made anew of its members and the given
        /// devices and keeps its name. Null when nothing was given to group.
        /// </summary>
        public static Group createOrUpdate(Document document, ICollection<ElementId> ids)
        {
            List<Element> elements = ids.Select(id => document.GetElement(id)).Where(e => e is FamilyInstance || e is Group).ToList();
            if (elements.Count == 0)
            {
                return null;
            }
            List<Group> updated = elements.OfType<Group>()
                .Concat(groups(document, elements[0].ViewSpecific).Where(g => g.GetMemberIds().Any(ids.Contains))).Distinct().ToList();
            HashSet<ElementId> members = new HashSet<ElementId>(elements.OfType<FamilyInstance>().Select(e => e.Id));
            using (Transaction transaction = new Transaction(document, "Device Groups"))
            {
                transaction.Start();
                String name = updated.Count == 1 ? updated[0].GroupType.Name : null;
                foreach (Group group in updated)
                {
                    GroupType type = group.GroupType;
                    members.UnionWith(group.UngroupMembers());
                    document.Delete(type.Id);
                }
                Group created = document.Create.NewGroup(members);
                if (name != null)
                {
                    created.GroupType.Name = name;
                }
                transaction.Commit();
                return created;
            }
        }

        /// <summary>
        /// Ungroups the groups in one transaction; their members stay.
        /// </summary>
        public static void ungroup(Document document, IEnumerable<Group> groups)
        {
            using (Transaction transaction = new Transaction(document, "Ungroup"))
            {
                transaction.Start();
                foreach (Group group in groups)
                {
                    group.UngroupMembers();
                }
                transaction.Commit();
            }
        }
    }
}
