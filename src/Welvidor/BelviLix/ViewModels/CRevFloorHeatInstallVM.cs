using System;
using System.Collections.Generic;
using System.Linq;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// View model of the floor heat install's tool window: the dataset's circuit types (a dataset
    /// line each: code, system type, pipe spacing and floor thickness) with the one installed, and
    /// the selection mode, a rectangle or the outline through picked points; a change of the mode is
    /// told to SelectionModeChanged.
    /// </summary>
    public class CRevFloorHeatInstallVM : WindowVM
    {
        public CRevFloorHeatInstallVM(List<string> circuits)
        {
            Circuits = circuits.Select(line => line.Split('\t'))
                .Select(f => new SimpleItemVM(f[0], f[1] + ", spacing " + f[2] + " mm, floor " + f[3] + " mm") { Description = string.Join("\t", f) }).ToList();
            SelectedCircuit = Circuits.FirstOrDefault();
        }

        public Action<object> SelectionModeChanged { get; set; }

        public List<SimpleItemVM> Circuits { get; private set; }

        public SimpleItemVM SelectedCircuit { get => PropertyValue(() => SelectedCircuit); set => SetPropertyValue(() => SelectedCircuit, value); }

        public bool PickRectangle
        {
            get => PropertyValue(() => PickRectangle);
            set
            {
                bool changed = value != PickRectangle;
                SetPropertyValue(() => PickRectangle, value);
                if (changed)
                {
                    SelectionModeChanged?.Invoke(this);
                }
            }
        }
    }
}
