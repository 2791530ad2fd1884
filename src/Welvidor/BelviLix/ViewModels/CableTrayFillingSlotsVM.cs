using System;
using System.Collections.Generic;
using System.Linq;
using Welvidor.BelviLix.Common.Data.Serialization;
using Welvidor.BelviLix.Features.Electrical;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A slot of the cable tray filling: whether it is used, its width in millimetres and the
    /// systems whose cables run in it, ticked in a tree of electrical and tele/data systems (the
    /// text 2 of a system's item is its code). The owner hears of a ticked system (with the
    /// slot's header), of an unticked one (with null), of a wish to tick all free systems and of a
    /// changed width or use.
    /// </summary>
    public class CableTrayFillingSlotsVM : VMBase
    {
        public CableTrayFillingSlotsVM(List<CRevSystemData> electricalSystems, List<CRevSystemData> teleDataSystems, string header, bool slotInUse,
            Action<string> systemsChanged, Action<string> selectAllSystems, Action widthChanged)
        {
            Header = header;
            m_widthChanged = widthChanged;
            SetPropertyValue(() => SlotInUse, slotInUse);
            SystemTree = new TreeVM();
            addSystems(CRevString.localStr(73660, "Electrical systems"), electricalSystems, systemsChanged);
            addSystems(CRevString.localStr(73662, "Tele and data systems"), teleDataSystems, systemsChanged);
            Width = new InputFieldVM<int>(CRevString.localStr(41112, "Invalid format"), validateWidth, 100);
            Width.ValueChanged += (sender, args) => m_widthChanged();
            SelectAllCmd = new RelayCommand(p => selectAllSystems(Header));
        }

        public string Header { get; private set; }

        public bool SlotInUse
        {
            get => PropertyValue(() => SlotInUse);
            set
            {
                SetPropertyValue(() => SlotInUse, value);
                m_widthChanged();
            }
        }

        public InputFieldVM<int> Width { get; private set; }

        public TreeVM SystemTree { get; private set; }

        public RelayCommand SelectAllCmd { get; private set; }

        /// <summary>
        /// Takes the slot's use, width and systems from a stored slot.
        /// </summary>
        public void ApplyConfig(CableTraySlotItem slot)
        {
            SlotInUse = slot.SlotInUse;
            Width.Value = slot.Width;
            foreach (TreeItemVM system in systems().Where(s => s.IsChecked != slot.SystemCodes.Contains(s.Text2)))
            {
                system.IsChecked = !system.IsChecked;
            }
        }

        /// <summary>
        /// Writes the slot's use, width and ticked systems to a stored slot.
        /// </summary>
        public void SynchToConfig(ref CableTraySlotItem slot)
        {
            slot.SlotInUse = SlotInUse;
            slot.Width = Width.Value;
            slot.SystemCodes.AddRange(systems().Where(s => s.IsChecked).Select(s => s.Text2));
        }

        private IEnumerable<TreeItemVM> systems()
        {
            return SystemTree.Items.SelectMany(group => group.Nodes);
        }

        private void addSystems(string groupName, List<CRevSystemData> systemData, Action<string> systemsChanged)
        {
            TreeItemVM group = new TreeItemVM(SystemTree, null, groupName, null);
            foreach (CRevSystemData data in systemData)
            {
                TreeItemVM system = new TreeItemVM(SystemTree, group, data.Name, data) { Text2 = data.Code };
                system.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "IsChecked")
                    {
                        systemsChanged(system.IsChecked ? Header : null);
                    }
                };
                group.Nodes.Add(system);
            }
            SystemTree.Items.Add(group);
        }

        private static bool validateWidth(int value, out string error)
        {
            error = value < 0 ? "0 ..." : string.Empty;
            return value >= 0;
        }

        private readonly Action m_widthChanged;
    }
}
