using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Features.Common.Data
{
    /// <summary>
    /// What the device connection window offers for the picked devices and duct part: the elbow
    /// angles they can be connected with, the duct types of their profile (the chosen one first
    /// chosen), the flex duct types for the last leg, the junction into a duct and the selection mode.
    /// </summary>
    public class DeviceConnectionModelData
    {
        public List<double> Angles { get; set; } = new List<double>();

        public List<ElementType> DuctTypes { get; set; } = new List<ElementType>();

        public ElementId SelectedDuctType { get; set; } = ElementId.InvalidElementId;

        public List<ElementType> FlexDuctTypes { get; set; } = new List<ElementType>();

        public PreferredJunctionType JunctionType { get; set; }

        public bool MultipleDevices { get; set; }
    }
}
