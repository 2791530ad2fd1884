// Revit's stand-in: groups (Autodesk.Revit.DB.Group, GroupType) and Creation.Document.NewGroup. A group keeps
// its members' ids (props "members"); a group of view-specific elements is a detail group in their view.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public partial class GroupType : ElementType
    {
        public GroupType() { m_category = BuiltInCategory.OST_IOSModelGroups; }
    }

    public partial class Group : Element
    {
        public Group() { m_category = BuiltInCategory.OST_IOSModelGroups; }
        public GroupType GroupType => Document.GetElement(m_typeId) as GroupType;
        /// <summary>A group is named by its type.</summary>
        public override string Name { get => GroupType?.Name ?? base.Name; set => GroupType.Name = value; }
        public IList<ElementId> GetMemberIds()
            => m_props.TryGetValue("members", out object m) ? ((List<object>)m).Select(id => new ElementId(System.Convert.ToInt64(id))).Where(id => Document.GetElement(id) != null).ToList() : new List<ElementId>();

        /// <summary>Deletes the group and leaves its members; the group type stays.</summary>
        public ICollection<ElementId> UngroupMembers()
        {
            IList<ElementId> members = GetMemberIds();
            Document.Delete(Id);
            return members;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        public Group NewGroup(System.Collections.Generic.ICollection<ElementId> elementIds)
        {
            m_doc.checkModifiable();
            if (elementIds.Count == 0 || elementIds.Any(id => m_doc.GetElement(id) == null))
                throw new Exceptions.ArgumentException("A group needs existing elements.");
            ElementId view = m_doc.GetElement(elementIds.First()).OwnerViewId;
            string kind = view == ElementId.InvalidElementId ? "Model Group" : "Detail Group";
            int n = 1;
            while (m_doc.m_elements.Values.OfType<GroupType>().Any(t => t.Name == kind + " " + n)) n++;
            GroupType type = new GroupType();
            m_doc.addElement(type, kind + " " + n);
            Group group = new Group { m_typeId = type.Id, OwnerViewId = view };
            group.m_props["members"] = elementIds.Select(id => (object)id.Value).ToList();
            m_doc.addElement(group, type.Name);
            return group;
        }
    }
}
