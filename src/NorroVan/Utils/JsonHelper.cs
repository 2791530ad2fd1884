using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NorroVan.Utils
{
    /// <summary>
    /// JSON of the plug-ins' models. Revit elements and handlers are left out: they belong to the
    /// open document and session, and the callers give them to a copy themselves.
    /// </summary>
    public static class JsonHelper
    {
        private static readonly JsonSerializerSettings sm_settings = new JsonSerializerSettings
        {
            ContractResolver = new PlainResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented,
        };

        public static string ObjectToJson(object value)
        {
            return JsonConvert.SerializeObject(value, sm_settings);
        }

        public static T JsonToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, sm_settings);
        }

        private class PlainResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                Type type = property.PropertyType;
                if (typeof(Autodesk.Revit.DB.Element).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }
    }
}
