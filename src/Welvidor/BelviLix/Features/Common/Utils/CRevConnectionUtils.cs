using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Welvidor.BelviLix.Common.Data;

namespace Welvidor.BelviLix.Features.Common.Utils
{
    /// <summary>
    /// Helpers of the connection tools: the curve beside a fitting, and the tools' settings, kept as
    /// XML in a data storage element of the document, one a tool, named after it.
    /// </summary>
    public static class CRevConnectionUtils
    {
        /// <summary>
        /// The first curve joined to the fitting; null when none is.
        /// </summary>
        public static CRevCurveElement fittingNeighbourCurve(CRevDetailedElement fitting)
        {
            MEPCurve curve = CRevElement.connectors(fitting.element).SelectMany(c => c.AllRefs.Cast<Connector>()).Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault();
            return curve == null ? null : new CRevCurveElement(curve);
        }

        /// <summary>
        /// The tool's settings kept in the document; null when it keeps none.
        /// </summary>
        public static ConnectionToolSettings readConnectionToolSettings(Document document, string storageName)
        {
            Entity entity = storage(document, storageName)?.GetEntity(schema());
            if (entity == null || !entity.IsValid())
            {
                return null;
            }
            using (StringReader reader = new StringReader(entity.Get<string>(SettingsField)))
            {
                return (ConnectionToolSettings)new XmlSerializer(typeof(ConnectionToolSettings)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Keeps the tool's settings in the document, in a transaction of their own.
        /// </summary>
        public static void saveConnectionToolSettings(Document document, string storageName, ConnectionToolSettings settings)
        {
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(ConnectionToolSettings)).Serialize(xml, settings);
            using (Transaction transaction = new Transaction(document, storageName))
            {
                transaction.Start();
                DataStorage data = storage(document, storageName);
                if (data == null)
                {
                    data = DataStorage.Create(document);
                    data.Name = storageName;
                }
                Entity entity = new Entity(schema());
                entity.Set(SettingsField, xml.ToString());
                data.SetEntity(entity);
                transaction.Commit();
            }
        }

        private static DataStorage storage(Document document, string storageName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(DataStorage)).Cast<DataStorage>().FirstOrDefault(d => d.Name == storageName);
        }

        private static Schema schema()
        {
            Schema schema = Schema.Lookup(sm_schemaId);
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(sm_schemaId);
                builder.SetSchemaName("BelviLixConnectionToolSettings");
                builder.AddSimpleField(SettingsField, typeof(string));
                schema = builder.Finish();
            }
            return schema;
        }

        private const string SettingsField = "Settings";

        private static readonly Guid sm_schemaId = new Guid("6f1f6a52-8c1e-4c37-9a57-2b1f0d9b8e41");
    }
}
