using System;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// An item of a list a view shows, by its description.
    /// </summary>
    public class SimpleItemVM
    {
        public String Description { get; set; }
    }
}
