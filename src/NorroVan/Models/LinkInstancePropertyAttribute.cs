using System;
using Autodesk.Revit.DB;

namespace NorroVan.Models
{
    /// <summary>
    /// The linked element's parameter that a row's property is read from: a built-in one, else the
    /// one named.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LinkInstancePropertyAttribute : Attribute
    {
        public BuiltInParameter Parameter { get; set; } = BuiltInParameter.INVALID;

        public string ParaName { get; set; }

        public bool IsParaNameSourceKey { get; set; }
    }
}
