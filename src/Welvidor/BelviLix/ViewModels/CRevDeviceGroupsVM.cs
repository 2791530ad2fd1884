/*
 * Lists the document's groups from CRevDeviceGroups as tickable items, device groups or symbol
 * groups as the flag chooses. Select puts the members of every ticked group into the document's
 * selection. Ungroup passes the ticked groups to CRevDeviceGroups and then rebuilds the list from
 * the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Generic;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The project's device groups, or symbol groups, each with its members; Select selects the
    /// members of the ticked groups, Ungroup ungroups them.
    /// </summary>
    public class CRevDeviceGroupsVM : WindowVM
    {
        public CRevDeviceGroupsVM(UIDocument uiDocument, bool symbols)
        {
            m_uiDocument = uiDocument;
            m_symbols = symbols;
            // The member ids of all ticked groups are flattened into one list, and that list
            // becomes the whole new selection.
            SelectCommand = new RelayCommand(o => m_uiDocument.Selection.SetElementIds(ticked().SelectMany(g => g.GetMemberIds()).ToList()));
            UngroupCommand = new RelayCommand(o => ungroup());
            read();
        }

        public String Title
        {
            get { return m_symbols ? "Symbol Groups" : "Device Groups"; }
        }

        public List<SimpleItemVM<Group>> Groups
        {
            get => PropertyValue(() => Groups);
            private set => SetPropertyValue(() => Groups, value);
        }

        public RelayCommand SelectCommand { get; }

        public RelayCommand UngroupCommand { get; }

        private void ungroup()
        {
            CRevDeviceGroups.ungroup(m_uiDocument.Document, ticked());
            // The list is rebuilt after ungrouping so that it matches the document again.
            read();
        }

        private void read()
        {
            Document document = m_uiDocument.Document;
            Groups = CRevDeviceGroups.groups(document, m_symbols).Select(g => new SimpleItemVM<Group>(g.Name, g)
            {
                Text2 = g.GetMemberIds().Count + " members" + (m_symbols ? " in " + document.GetElement(g.OwnerViewId)?.Name : "")
            }).ToList();
        }

        private List<Group> ticked()
        {
            return Groups.Where(item => item.IsSelected).Select(item => item.Attachment).ToList();
        }

        private readonly UIDocument m_uiDocument;
        private readonly bool m_symbols;
    }
}
