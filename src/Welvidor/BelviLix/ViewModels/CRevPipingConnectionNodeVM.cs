using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The design data of a piping connection node, as its pipe type uses them: comments; flow,
    /// pressure drop, power, volume and temperature difference of heating and cooling; flows,
    /// loading units and devices of domestic water; flow, power and devices of gas; flow, pressure,
    /// sprinklers and fire hydrants by size of sprinkler systems.
    /// </summary>
    public class CRevPipingConnectionNodeVM : WindowVM
    {
        public CRevPipingConnectionNodeVM(int pipeType)
        {
            PipeType = pipeType;
            Comments = string.Empty;
        }

        /// <summary>
        /// The node's pipe type: 11 heating and cooling, 21 and 22 domestic water, 31 sprinkler,
        /// 40 drainage, 45 gas.
        /// </summary>
        public int PipeType { get; private set; }

        public string Comments { get => PropertyValue(() => Comments); set => SetPropertyValue(() => Comments, value); }

        public double Qv { get => PropertyValue(() => Qv); set => SetPropertyValue(() => Qv, value); }

        public double Dp { get => PropertyValue(() => Dp); set => SetPropertyValue(() => Dp, value); }

        public double NominalFlowSum { get => PropertyValue(() => NominalFlowSum); set => SetPropertyValue(() => NominalFlowSum, value); }

        public double MaximumNominalFlow { get => PropertyValue(() => MaximumNominalFlow); set => SetPropertyValue(() => MaximumNominalFlow, value); }

        public double Power { get => PropertyValue(() => Power); set => SetPropertyValue(() => Power, value); }

        public double SumOfLuOrCoefficient { get => PropertyValue(() => SumOfLuOrCoefficient); set => SetPropertyValue(() => SumOfLuOrCoefficient, value); }

        public int NumberOfDevices { get => PropertyValue(() => NumberOfDevices); set => SetPropertyValue(() => NumberOfDevices, value); }

        public double ContinuousFlow { get => PropertyValue(() => ContinuousFlow); set => SetPropertyValue(() => ContinuousFlow, value); }

        public double Volume { get => PropertyValue(() => Volume); set => SetPropertyValue(() => Volume, value); }

        public bool UseTemperatureDifference { get => PropertyValue(() => UseTemperatureDifference); set => SetPropertyValue(() => UseTemperatureDifference, value); }

        public double TemperatureDifference { get => PropertyValue(() => TemperatureDifference); set => SetPropertyValue(() => TemperatureDifference, value); }

        public bool UseHigherHeating { get => PropertyValue(() => UseHigherHeating); set => SetPropertyValue(() => UseHigherHeating, value); }

        public int NumberOfSprinklers { get => PropertyValue(() => NumberOfSprinklers); set => SetPropertyValue(() => NumberOfSprinklers, value); }

        public bool UniEn10779InUse { get => PropertyValue(() => UniEn10779InUse); set => SetPropertyValue(() => UniEn10779InUse, value); }

        public int FireHydrantsSize25 { get => PropertyValue(() => FireHydrantsSize25); set => SetPropertyValue(() => FireHydrantsSize25, value); }

        public int FireHydrantsSize45 { get => PropertyValue(() => FireHydrantsSize45); set => SetPropertyValue(() => FireHydrantsSize45, value); }

        public int FireHydrantsSize70 { get => PropertyValue(() => FireHydrantsSize70); set => SetPropertyValue(() => FireHydrantsSize70, value); }
    }
}
