using System.Collections.Generic;
using BelviLixPluginsSHCommonData;
using Welvidor.WPFAPI.ViewModels;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// A row of the stress calculation: a support's member, what it is checked with (its length,
    /// mm, the allowed stress of its material, N/mm², the specification chosen among those of its
    /// form) and what the check gives (the load, N, the largest bending moment, N·m, and shear, N,
    /// the stresses, N/mm², and the result).
    /// </summary>
    public class ElementGridData : VMBase
    {
        public ElementGridData(SHInstance sh, double length, double allowableStress, List<string> specifications)
        {
            SH = sh;
            Name = sh.GetFamilyName() + ":" + sh.GetFamilySymbolName();
            Length = length;
            AllowableStress = allowableStress;
            Specifications = specifications;
            NewSpecification = sh.FamilyData.CrossedSteel;
        }

        public SHInstance SH { get; }

        public string Name { get; }

        public double Length { get; }

        public double AllowableStress { get; }

        public List<string> Specifications { get; }

        public string NewSpecification
        {
            get { return PropertyValue<string>(nameof(NewSpecification)); }
            set { SetPropertyValue(nameof(NewSpecification), value); }
        }

        public double Load
        {
            get { return PropertyValue<double>(nameof(Load)); }
            set { SetPropertyValue(nameof(Load), value); }
        }

        public double Moment
        {
            get { return PropertyValue<double>(nameof(Moment)); }
            set { SetPropertyValue(nameof(Moment), value); }
        }

        public double Shear
        {
            get { return PropertyValue<double>(nameof(Shear)); }
            set { SetPropertyValue(nameof(Shear), value); }
        }

        public double BendingStress
        {
            get { return PropertyValue<double>(nameof(BendingStress)); }
            set { SetPropertyValue(nameof(BendingStress), value); }
        }

        public double ShearStress
        {
            get { return PropertyValue<double>(nameof(ShearStress)); }
            set { SetPropertyValue(nameof(ShearStress), value); }
        }

        public SHCalculateSatisfy Satisfy
        {
            get { return PropertyValue<SHCalculateSatisfy>(nameof(Satisfy)); }
            set { SetPropertyValue(nameof(Satisfy), value); }
        }
    }
}
