using System.IO;
using System.Xml.Serialization;
using Autodesk.Revit.DB;

namespace SelvaLin
{
    /// <summary>
    /// Keeps a unit's GenericAHUData in its GAHU data parameter, as XML.
    /// </summary>
    public static class GAHUDataUtility
    {
        private static readonly XmlSerializer sm_serializer = new XmlSerializer(typeof(GenericAHUData));

        /// <summary>
        /// The unit's data, or null when it keeps none.
        /// </summary>
        public static GenericAHUData GetGenericAHUData(FamilyInstance instance)
        {
            string xml = instance.LookupParameter(GAHUPredefined.AHUDataStr)?.AsString();
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            using (StringReader reader = new StringReader(xml))
            {
                return (GenericAHUData)sm_serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Writes the data to the unit, inside the caller's transaction; false when it has no such parameter.
        /// </summary>
        public static bool SaveGenericAHUData(FamilyInstance instance, GenericAHUData data)
        {
            Parameter parameter = instance.LookupParameter(GAHUPredefined.AHUDataStr);
            if (parameter == null)
            {
                return false;
            }
            using (StringWriter writer = new StringWriter())
            {
                sm_serializer.Serialize(writer, data);
                return parameter.Set(writer.ToString());
            }
        }
    }
}
