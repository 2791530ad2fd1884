using System;

namespace NorroVan.Models.ViewManager
{
    /// <summary>
    /// Makes a tab's method a button of its tool bar, in the order given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ToolButtonAttrbute : Attribute
    {
        public string Name { get; set; }

        public bool IsEnabled { get; set; } = true;

        public int Order { get; set; }
    }
}
