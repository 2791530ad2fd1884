using System;
using Autodesk.Revit.UI;
using NorroVan;
using SelvaLin;

namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// An air stream's connection in the AHU dialog: its side (only the sides it fits on), place,
    /// size, flow in the unit's flow unit, pressure drop and parts. Each change is told to UpdateEvent.
    /// </summary>
    public class GenericAHUConnectionVM : CBaseViewModel
    {
        private readonly GenericAHUConnectionData m_connection;
        private readonly GenericAHUData m_data;
        private FlowUnitEnum m_flowUnit;

        public GenericAHUConnectionVM(GenericAHUConnectionData connection, GenericAHUData data, UIDocument uiDoc, System.Windows.Window window)
        {
            m_connection = connection;
            m_data = data;
            m_flowUnit = data.FlowUnit;
        }

        public event Action UpdateEvent;

        private void changed(string name)
        {
            OnPropertyChanged(name);
            UpdateEvent?.Invoke();
        }

        public AHUSideEnum Side
        {
            get => m_connection.Side;
            set { m_connection.Side = value; changed(nameof(Side)); }
        }

        public int Place
        {
            get => m_connection.Place;
            set { m_connection.Place = Math.Max(0, Math.Min(100, value)); changed(nameof(Place)); }
        }

        public int Width
        {
            get => m_connection.Width;
            set { m_connection.Width = value; changed(nameof(Width)); UpdateGenericAHUSideEnable(); }
        }

        public int Height
        {
            get => m_connection.Height;
            set { m_connection.Height = value; changed(nameof(Height)); UpdateGenericAHUSideEnable(); }
        }

        public double Flow
        {
            get => m_connection.Flow;
            set { m_connection.Flow = value; changed(nameof(Flow)); }
        }

        public double PressureDrop
        {
            get => m_connection.PressureDrop;
            set { m_connection.PressureDrop = value; changed(nameof(PressureDrop)); }
        }

        public bool IfZoneheater { get => m_connection.IfZoneheater; set { m_connection.IfZoneheater = value; changed(nameof(IfZoneheater)); } }

        public bool IfFiltersection { get => m_connection.IfFiltersection; set { m_connection.IfFiltersection = value; changed(nameof(IfFiltersection)); } }

        public bool IfSilenser { get => m_connection.IfSilenser; set { m_connection.IfSilenser = value; changed(nameof(IfSilenser)); } }

        public bool IfDamper { get => m_connection.IfDamper; set { m_connection.IfDamper = value; changed(nameof(IfDamper)); } }

        public string Other { get => m_connection.Other; set { m_connection.Other = value; changed(nameof(Other)); } }

        public bool IfCanModified => m_connection.IfCanModified;

        /// <summary>
        /// The unit the flow shows in; a new unit converts the flow (1 l/s = 3.6 m3/h).
        /// </summary>
        public FlowUnitEnum FlowUnitType
        {
            get => m_flowUnit;
            set
            {
                if (value != m_flowUnit)
                {
                    m_connection.Flow = value == FlowUnitEnum.LPS ? m_connection.Flow / 3.6 : m_connection.Flow * 3.6;
                    m_flowUnit = value;
                    OnPropertyChanged(nameof(Flow));
                }
                OnPropertyChanged(nameof(FlowUnitType));
            }
        }

        /// <summary>
        /// The unit's flow unit, chosen here for all its streams.
        /// </summary>
        public FlowUnitEnum FlowUnit
        {
            get => m_data.FlowUnit;
            set { m_data.FlowUnit = value; FlowUnitType = value; }
        }

        public bool IsLeftEnable => fits(AHUSideEnum.Left);
        public bool IsRightEnable => fits(AHUSideEnum.Right);
        public bool IsFrontEnable => fits(AHUSideEnum.Front);
        public bool IsBackEnable => fits(AHUSideEnum.Back);
        public bool IsTopEnable => fits(AHUSideEnum.Top);
        public bool IsBottomEnable => fits(AHUSideEnum.Bottom);

        /// <summary>
        /// The connection fits on the side: left and right are width by height, front and back
        /// length by height, top and bottom length by width.
        /// </summary>
        private bool fits(AHUSideEnum side)
        {
            double across = side == AHUSideEnum.Left || side == AHUSideEnum.Right ? m_data.Width : m_data.Length;
            double up = side == AHUSideEnum.Top || side == AHUSideEnum.Bottom ? m_data.Width : m_data.Height;
            return m_connection.Width <= across && m_connection.Height <= up;
        }

        /// <summary>
        /// Tells the sides' states; with moveSide, a connection that no longer fits on its side moves
        /// to the first side it fits on.
        /// </summary>
        public void UpdateGenericAHUSideEnable(bool moveSide = true)
        {
            foreach (string name in new[] { nameof(IsLeftEnable), nameof(IsRightEnable), nameof(IsFrontEnable), nameof(IsBackEnable), nameof(IsTopEnable), nameof(IsBottomEnable) })
            {
                OnPropertyChanged(name);
            }
            if (moveSide && !fits(Side))
            {
                foreach (AHUSideEnum side in Enum.GetValues(typeof(AHUSideEnum)))
                {
                    if (fits(side))
                    {
                        Side = side;
                        break;
                    }
                }
            }
        }
    }
}
