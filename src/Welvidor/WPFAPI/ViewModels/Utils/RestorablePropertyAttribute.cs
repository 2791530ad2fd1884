using System;

namespace Welvidor.WPFAPI.ViewModels.Utils
{
    /// <summary>
    /// Marks a view model property whose state the window manager keeps between two showings of
    /// the window; a nested one is a view model whose own restorable properties are kept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RestorablePropertyAttribute : Attribute
    {
        public bool IsNested { get; set; }
    }
}
