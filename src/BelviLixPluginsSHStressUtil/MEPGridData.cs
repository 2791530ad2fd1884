using System.Collections.Generic;
using System.Linq;
using BelviLixPluginsSHCommonData;
using Welvidor.WPFAPI.ViewModels;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// A row of the loads: an MEP element a support carries, where on the member (mm from its
    /// start), how long a piece of it the support takes (mm) and its weight (kg/m): the user's,
    /// else its wall's area times its material's density plus its bore's area times its content's.
    /// </summary>
    public class MEPGridData : VMBase
    {
        public MEPGridData(SHInstance sh, string mepId, string name, double position, double wallArea, double boreArea, double contentDensity)
        {
            SH = sh;
            MepId = mepId;
            Name = name;
            Position = position;
            WallArea = wallArea;
            BoreArea = boreArea;
            ContentDensity = contentDensity;
        }

        public SHInstance SH { get; }

        public string MepId { get; }

        public string Name { get; }

        public double Position { get; }

        /// <summary>
        /// m².
        /// </summary>
        public double WallArea { get; }

        /// <summary>
        /// m².
        /// </summary>
        public double BoreArea { get; }

        /// <summary>
        /// kg/m³.
        /// </summary>
        public double ContentDensity { get; }

        public IEnumerable<string> MaterialNames => StressCalLogic.MaterialDensities.Keys;

        public string Material
        {
            get { return PropertyValue<string>(nameof(Material)); }
            set { SetPropertyValue(nameof(Material), value); OnPropertyChanged(nameof(WeightPerMetre)); }
        }

        /// <summary>
        /// The user's weight, kg/m; 0 for the calculated one.
        /// </summary>
        public double UserDefineValue
        {
            get { return PropertyValue<double>(nameof(UserDefineValue)); }
            set { SetPropertyValue(nameof(UserDefineValue), value); OnPropertyChanged(nameof(WeightPerMetre)); }
        }

        public List<double> ValueList { get; set; } = new List<double>();

        /// <summary>
        /// Setting it makes it the one carried length.
        /// </summary>
        public double CarriedLength
        {
            get { return ValueList.Sum(); }
            set { ValueList = new List<double> { value }; OnPropertyChanged(nameof(CarriedLength)); }
        }

        public double WeightPerMetre
        {
            get
            {
                double density;
                return UserDefineValue > 0 ? UserDefineValue
                    : WallArea * (StressCalLogic.MaterialDensities.TryGetValue(Material ?? "", out density) ? density : StressCalLogic.MaterialDensities["Steel"]) + BoreArea * ContentDensity;
            }
        }

        /// <summary>
        /// The carried piece's weight, N.
        /// </summary>
        public double Load => WeightPerMetre * CarriedLength / 1000 * StressCalLogic.Gravity;
    }
}
