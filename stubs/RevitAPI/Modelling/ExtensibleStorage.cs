// Revit's stand-in: extensible storage of Autodesk.Revit.DB.ExtensibleStorage: schemas of simple fields
// (kept for the session, as Revit keeps them), entities of them kept on an element (in its props
// "entity.<schema guid>.<field>", so that they are saved with the model) and data storage elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class Schema
    {
        private static readonly Dictionary<Guid, Schema> sm_schemas = new Dictionary<Guid, Schema>();
        internal Schema(Guid guid, string name) { GUID = guid; SchemaName = name; }
        public Guid GUID { get; }
        public string SchemaName { get; }
        public static Schema Lookup(Guid guid) => sm_schemas.TryGetValue(guid, out Schema s) ? s : null;
        internal static Schema register(Schema schema) => sm_schemas[schema.GUID] = schema;
    }

    public partial class FieldBuilder { }

    public partial class SchemaBuilder
    {
        private readonly Guid m_guid;
        private string m_name = "";
        public SchemaBuilder(Guid guid) { m_guid = guid; }
        public void SetSchemaName(string name) => m_name = name;
        /// <summary>
        /// The field's name and type are ignored in this stub, unlike Revit, whose schema builder
        /// adds each field to the schema it finishes.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => new FieldBuilder();
        public Schema Finish() => Schema.register(new Schema(m_guid, m_name));
    }

    public partial class Entity
    {
        internal readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        public Entity(Schema schema) { Schema = schema; }
        public Schema Schema { get; }
        public bool IsValid() => Schema != null;
        /// <summary>
        /// Any field name and value type is stored here, unlike Revit, which throws when the field
        /// is not defined in the entity's schema.
        /// </summary>
        public void Set<FieldType>(string fieldName, FieldType value) => m_values[fieldName] = value;
        public FieldType Get<FieldType>(string fieldName) => m_values.TryGetValue(fieldName, out object v) ? (FieldType)v : default(FieldType);
    }

    public partial class DataStorage : Element
    {
        public static DataStorage Create(Document document)
        {
            document.checkModifiable();
            DataStorage storage = new DataStorage();
            document.addElement(storage, "");
            return storage;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            Document?.checkModifiable();
            foreach (var value in entity.m_values) m_props["entity." + entity.Schema.GUID + "." + value.Key] = value.Value;
            Document?.markModified(this);
        }

        /// <summary>The element's entity of the schema; an invalid one when it has none.</summary>
        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema)
        {
            string prefix = "entity." + schema.GUID + ".";
            List<KeyValuePair<string, object>> values = m_props.Where(p => p.Key.StartsWith(prefix)).ToList();
            ExtensibleStorage.Entity entity = new ExtensibleStorage.Entity(values.Count == 0 ? null : schema);
            foreach (var value in values) entity.m_values[value.Key.Substring(prefix.Length)] = value.Value;
            return entity;
        }
    }
}
