using System;

namespace NorroVan.Models
{
    /// <summary>
    /// How a copy of a row treats the property: IsCanCopy false leaves it to the copy's own value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyControlAttribute : Attribute
    {
        public bool IsCanCopy { get; set; } = true;
    }
}
