using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;
using Welvidor.BelviLix.Command;
using System.Collections.Generic;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Command class for hiding conduits
    /// </summary>
    [ARevDatasetDemand(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevVirtualDbCategories(BuiltInCategory.OST_Conduit)]
    [ARevVirtualDbContentId(VirtualDataContentId.Pipe)]
    [CommandId(CommandId.HideConduit)]
    public class CExtHideConduit : CExtBaseCommand
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CExtHideConduit()
            : base()
        {
        } // End of constructor
        #endregion // End of constructors

        /// <summary>
        /// Hides every conduit and conduit fitting shown in the active view.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            View view = m_document.ActiveView;
            ICollection<ElementId> ids = new FilteredElementCollector(m_document, view.Id).WherePasses(conduitFilter()).ToElementIds();
            if (ids.Count > 0)
            {
                using (Transaction t = new Transaction(m_document, "Hide Conduit"))
                {
                    t.Start();
                    view.HideElements(ids);
                    t.Commit();
                }
            }
            return true;
        }

        /// <summary>
        /// Passes conduits and conduit fittings.
        /// </summary>
        internal static ElementFilter conduitFilter()
        {
            return new ElementMulticategoryFilter(new List<BuiltInCategory> { BuiltInCategory.OST_Conduit, BuiltInCategory.OST_ConduitFitting });
        }
    } // End of class CExtHideConduit
} // End of namespace Welvidor.BelviLix
