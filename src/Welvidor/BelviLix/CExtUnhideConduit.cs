using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;
using Welvidor.BelviLix.Command;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Command class for unhiding conduits
    /// </summary>
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_Conduit)]
    [ARevVirtualDbContentId(VirtualDataContentId.Pipe)]
    [CommandId(CommandId.UnhideConduit)]
    public class CExtUnhideConduit : CExtBaseCommand
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CExtUnhideConduit()
            : base()
        {
        } // End of constructor
        #endregion // End of constructors

        /// <summary>
        /// Shows again every conduit and conduit fitting hidden in the active view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            View view = m_document.ActiveView;
            List<ElementId> ids = new FilteredElementCollector(m_document).WhereElementIsNotElementType().WherePasses(CExtHideConduit.conduitFilter())
                .Where(e => e.IsHidden(view)).Select(e => e.Id).ToList();
            if (ids.Count > 0)
            {
                using (Transaction t = new Transaction(m_document, "Unhide Conduit"))
                {
                    t.Start();
                    view.UnhideElements(ids);
                    t.Commit();
                }
            }
            return true;
        }
    } // End of class CExtUnhideConduit
} // End of namespace Welvidor.BelviLix
