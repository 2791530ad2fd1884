using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A fluid type of the project and the temperatures it is defined at, in degrees Celsius.
    /// </summary>
    public class CRevFluid
    {
        /// <summary>
        /// The project's fluid types, by name.
        /// </summary>
        public static List<CRevFluid> getAllFluidTypes(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FluidType)).Cast<FluidType>()
                .Select(f => new CRevFluid(f)).OrderBy(f => f.name).ToList();
        }

        public string name
        {
            get { return m_fluidType.Name; }
        }

        public FluidType fluidType
        {
            get { return m_fluidType; }
        }

        /// <summary>
        /// The temperatures as the fluid type holds them, converted from Revit's kelvin, not rounded.
        /// </summary>
        public List<double> exactTemperatures_C
        {
            get { return m_temperatures; }
        }

        private CRevFluid(FluidType fluidType)
        {
            m_fluidType = fluidType;
            m_temperatures = new List<double>();
            FluidTemperatureSetIterator temperatures = fluidType.GetFluidTemperatureSetIterator();
            temperatures.Reset();
            while (temperatures.MoveNext())
            {
                m_temperatures.Add(UnitUtils.ConvertFromInternalUnits(((FluidTemperature)temperatures.Current).Temperature, UnitTypeId.Celsius));
            }
        }

        private readonly FluidType m_fluidType;

        private readonly List<double> m_temperatures;
    }
}
