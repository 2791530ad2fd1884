using System;
using Autodesk.Revit.DB;

namespace NorroVan.Models
{
    /// <summary>
    /// What a row type copies from a linked model: the category, and the texts and style of the
    /// copy dialog.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LinkInstanceClassAttribute : Attribute
    {
        public BuiltInCategory Catecgory { get; set; }

        public string Title { get; set; }

        public string GridTitle { get; set; }

        public string StyleName { get; set; }

        /// <summary>
        /// The dialog offers to monitor the linked elements instead of copying them.
        /// </summary>
        public bool IsHaveMonitor { get; set; }
    }
}
