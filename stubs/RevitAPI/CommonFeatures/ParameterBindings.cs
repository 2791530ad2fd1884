// Revit's stand-in: shared parameter files and the binding of their parameters to categories
// (Document.ParameterBindings). A shared parameter file is Revit's tab-separated text file (*GROUP and
// *PARAM lines, TEXT, INTEGER or NUMBER parameters). Binding a parameter gives each element of the bound
// categories (instances for an instance binding, types for a type binding) the parameter, without a value;
// removing it takes the parameter off them again. The bindings are read from the elements, so they roll
// back with a transaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>The file SharedParametersFilename names, or null when there is none.</summary>
        public DefinitionFile OpenSharedParameterFile() => File.Exists(SharedParametersFilename) ? new DefinitionFile(SharedParametersFilename) : null;
    }
}

namespace Autodesk.Revit.DB
{
    public static partial class SpecTypeId
    {
        public static partial class Int { public static ForgeTypeId Integer => new ForgeTypeId("autodesk.spec:spec.int64"); }
    }

    public partial class DefinitionFile
    {
        internal readonly string m_path;
        internal readonly List<DefinitionGroup> m_groups = new List<DefinitionGroup>();
        internal DefinitionFile(string path)
        {
            m_path = path;
            Dictionary<string, DefinitionGroup> byId = new Dictionary<string, DefinitionGroup>();
            foreach (string[] f in File.ReadAllLines(path).Select(l => l.Split('\t')))
            {
                if (f[0] == "GROUP" && f.Length > 2) m_groups.Add(byId[f[1]] = new DefinitionGroup(this, f[2]));
                else if (f[0] == "PARAM" && f.Length > 5 && byId.TryGetValue(f[5], out DefinitionGroup g))
                    g.m_definitions.Add(new ExternalDefinition(f[2], Guid.Parse(f[1]), f[3] == "INTEGER" ? SpecTypeId.Int.Integer : f[3] == "NUMBER" ? SpecTypeId.Number : SpecTypeId.String.Text, g));
            }
        }
        public string Filename => m_path;
        public DefinitionGroups Groups => new DefinitionGroups(this);
        internal void save()
        {
            List<string> lines = new List<string> { "# This is a Revit shared parameter file.", "# Do not edit manually.", "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            lines.AddRange(m_groups.Select((g, i) => $"GROUP\t{i + 1}\t{g.Name}"));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE");
            for (int i = 0; i < m_groups.Count; i++)
                foreach (ExternalDefinition d in m_groups[i].m_definitions)
                    lines.Add($"PARAM\t{d.GUID}\t{d.Name}\t{(d.GetDataType() == SpecTypeId.Int.Integer ? "INTEGER" : d.GetDataType() == SpecTypeId.Number ? "NUMBER" : "TEXT")}\t\t{i + 1}\t1\t\t1\t0");
            File.WriteAllLines(m_path, lines);
        }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly DefinitionFile m_file;
        internal DefinitionGroups(DefinitionFile file) { m_file = file; }
        public DefinitionGroup get_Item(string name) => m_file.m_groups.FirstOrDefault(g => g.Name == name);
        public DefinitionGroup Create(string name)
        {
            DefinitionGroup group = new DefinitionGroup(m_file, name);
            m_file.m_groups.Add(group);
            m_file.save();
            return group;
        }
        public IEnumerator<DefinitionGroup> GetEnumerator() => m_file.m_groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal readonly DefinitionFile m_file;
        internal readonly List<Definition> m_definitions = new List<Definition>();
        internal DefinitionGroup(DefinitionFile file, string name) { m_file = file; Name = name; }
        public string Name { get; }
        public Definitions Definitions => new Definitions(this);
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        private readonly DefinitionGroup m_group;
        internal Definitions(DefinitionGroup group) { m_group = group; }
        public Definition get_Item(string name) => m_group.m_definitions.FirstOrDefault(d => d.Name == name);
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            ExternalDefinition definition = new ExternalDefinition(options.Name, options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID, options.Type, m_group);
            m_group.m_definitions.Add(definition);
            m_group.m_file.save();
            return definition;
        }
        public IEnumerator<Definition> GetEnumerator() => m_group.m_definitions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ExternalDefinition : Definition
    {
        private readonly ForgeTypeId m_type;
        internal ExternalDefinition(string name, Guid guid, ForgeTypeId type, DefinitionGroup group) { Name = name; GUID = guid; m_type = type; OwnerGroup = group; }
        public Guid GUID { get; }
        public DefinitionGroup OwnerGroup { get; }
        public override ForgeTypeId GetDataType() => m_type;
    }

    public partial class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType) { Name = name; Type = dataType; }
        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public Guid GUID { get; set; }
    }

    public partial class CategorySet : IEnumerable
    {
        internal readonly List<Category> m_items = new List<Category>();
        public bool Insert(Category category) { if (m_items.Contains(category)) return false; m_items.Add(category); return true; }
        public bool Contains(Category category) => m_items.Contains(category);
        public int Size => m_items.Count;
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public abstract partial class Binding { }
    public abstract partial class ElementBinding : Binding
    {
        public CategorySet Categories { get; set; } = new CategorySet();
    }
    public partial class InstanceBinding : ElementBinding
    {
        public InstanceBinding() { }
        public InstanceBinding(CategorySet categories) { Categories = categories; }
    }
    public partial class TypeBinding : ElementBinding
    {
        public TypeBinding() { }
        public TypeBinding(CategorySet categories) { Categories = categories; }
    }

    public partial class BindingMap
    {
        private readonly Document m_doc;
        internal BindingMap(Document doc) { m_doc = doc; }
        /// <summary>Whether some element has the parameter.</summary>
        public bool Contains(Definition definition) => m_doc.m_elements.Values.Any(e => e.LookupParameter(definition.Name) != null);
        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, null);
        public bool Insert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
        {
            m_doc.checkModifiable();
            if (Contains(definition)) return false;
            ElementBinding b = (ElementBinding)binding;
            ForgeTypeId type = definition.GetDataType();
            StorageType storage = type == SpecTypeId.Int.Integer ? StorageType.Integer : type == SpecTypeId.String.Text ? StorageType.String : StorageType.Double;
            Guid guid = (definition as ExternalDefinition)?.GUID ?? Guid.Empty;
            foreach (Element e in m_doc.m_elements.Values.Where(e => e.Category != null && b.Categories.Contains(e.Category) && (e is ElementType) == (b is TypeBinding)))
            {
                e.AddParameter(definition.Name, storage, null, guid);
                m_doc.markModified(e);
            }
            return true;
        }
        public bool Remove(Definition definition)
        {
            m_doc.checkModifiable();
            bool removed = false;
            foreach (Element e in m_doc.m_elements.Values)
                if (e.m_params.RemoveAll(p => p.Definition.Name == definition.Name && ((InternalDefinition)p.Definition).BuiltInParameter == BuiltInParameter.INVALID) > 0)
                {
                    removed = true;
                    m_doc.markModified(e);
                }
            return removed;
        }
    }

    public partial class Document
    {
        public BindingMap ParameterBindings => new BindingMap(this);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class MechanicalSystemType { public MechanicalSystemType() { m_category = BuiltInCategory.OST_DuctSystem; } }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipingSystemType { public PipingSystemType() { m_category = BuiltInCategory.OST_PipingSystem; } }
}
