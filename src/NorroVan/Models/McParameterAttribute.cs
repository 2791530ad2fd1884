using System;
using Autodesk.Revit.DB;

namespace NorroVan.Models
{
    /// <summary>
    /// Ties a model's property to the Revit parameter that it is written to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class McParameterAttribute : Attribute
    {
        public McParameterAttribute(BuiltInParameter parameter)
        {
            Parameter = parameter;
        }

        public BuiltInParameter Parameter { get; }
    }
}
