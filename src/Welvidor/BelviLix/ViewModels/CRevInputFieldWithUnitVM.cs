using System;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A named value with its unit, in a group (GroupId) of a list; a value must be above zero.
    /// </summary>
    internal class CRevInputFieldWithUnitVM : InputFieldVM<double>
    {
        public CRevInputFieldWithUnitVM(String label, String unit, long groupId, double value)
            : base("The value must be above zero.", isPositive)
        {
            Label = label;
            Unit = unit;
            GroupId = groupId;
            Value = value;
        }

        public String Label { get => PropertyValue(() => Label); set => SetPropertyValue(() => Label, value); }

        public String Unit { get; private set; }

        public long GroupId { get; private set; }

        private static bool isPositive(double value, out String error)
        {
            error = null;
            return value > 0;
        }
    }
}
