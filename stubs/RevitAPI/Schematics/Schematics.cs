// Revit's stand-in: what the schematic commands call of Autodesk.Revit.DB: assemblies (AssemblyInstance; an assembly keeps
// its members' ids in props "members"), the group an element is a member of (Element.GroupId) and copying elements from a
// view to a view of the same document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class AssemblyInstance : Element
    {
        public AssemblyInstance() { m_category = BuiltInCategory.OST_Assemblies; }

        public ElementId NamingCategoryId => m_props.TryGetValue("namingCategory", out object c) ? new ElementId(System.Convert.ToInt64(c)) : ElementId.InvalidElementId;

        public ICollection<ElementId> GetMemberIds()
            => m_props.TryGetValue("members", out object m) ? ((List<object>)m).Select(id => new ElementId(System.Convert.ToInt64(id))).Where(id => Document.GetElement(id) != null).ToList() : new List<ElementId>();

        /// <summary>An assembly of the model elements, named after its naming category and a running number.</summary>
        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
        {
            document.checkModifiable();
            if (assemblyMemberIds.Count == 0 || assemblyMemberIds.Select(document.GetElement).Any(e => e == null || e.ViewSpecific || e is ElementType))
                throw new Exceptions.ArgumentException("An assembly needs model elements.");
            string name = (Category.GetCategory(document, namingCategoryId)?.Name ?? "") + " Assembly";
            int n = 1;
            while (document.m_elements.Values.OfType<AssemblyInstance>().Any(a => a.Name == name + " " + n)) n++;
            AssemblyInstance assembly = new AssemblyInstance();
            assembly.m_props["members"] = assemblyMemberIds.Select(id => (object)id.Value).ToList();
            assembly.m_props["namingCategory"] = namingCategoryId.Value;
            document.addElement(assembly, name + " " + n);
            return assembly;
        }
    }

    public partial class CopyPasteOptions { }

    public static partial class ElementTransformUtils
    {
        /// <summary>Copies elements into the destination view, a view-specific one as the destination's, moved by the transform; the copies' ids.</summary>
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementsToCopy, View destinationView, Transform additionalTransform, CopyPasteOptions options)
        {
            Document document = destinationView.Document;
            document.checkModifiable();
            List<ElementId> ids = new List<ElementId>();
            foreach (Element e in elementsToCopy.Select(sourceView.Document.GetElement).ToList())
            {
                Element copy = (Element)System.Activator.CreateInstance(e.GetType(), true);
                copy.m_category = e.m_category; copy.m_typeId = e.m_typeId; copy.LevelId = e.LevelId;
                copy.OwnerViewId = e.ViewSpecific ? destinationView.Id : ElementId.InvalidElementId;
                copy.m_props = new Dictionary<string, object>(e.m_props);
                foreach (Parameter p in e.m_params) copy.AddParameter(p.Definition.Name, p.StorageType, p.m_value, p.GUID, ((InternalDefinition)p.Definition).BuiltInParameter);
                copy.Location = e.Location?.clone();
                if (additionalTransform != null && copy.Location is LocationPoint lp) lp.moveBy(additionalTransform.OfPoint(lp.Point) - lp.Point);
                if (additionalTransform != null && copy.Location is LocationCurve lc) lc.setQuiet(lc.Curve.CreateTransformed(additionalTransform));
                document.addElement(copy, e.Name);
                ids.Add(copy.Id);
            }
            return ids;
        }
    }

    public partial class Document
    {
        /// <summary>The group that holds the element among its members, else the invalid id.</summary>
        internal ElementId groupIdOf(Element element)
            => m_elements.Values.OfType<Group>().FirstOrDefault(g => g.GetMemberIds().Contains(element.Id))?.Id ?? ElementId.InvalidElementId;
    }
}
