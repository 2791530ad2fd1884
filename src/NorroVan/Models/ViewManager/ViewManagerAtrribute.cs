using System;

namespace NorroVan.Models.ViewManager
{
    /// <summary>
    /// Makes a view model a tab of the view manager: its title and the style of its page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewManagerAtrribute : Attribute
    {
        public ViewManagerAtrribute(string name, string styleName)
        {
            Name = name;
            StyleName = styleName;
        }

        public string Name { get; set; }

        public string StyleName { get; set; }
    }
}
