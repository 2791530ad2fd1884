/*
 * Saves the virtual database for the categories declared on the command class and reports the
 * saved location in a dialog. CExtQmodelExtractor inherits this behaviour unchanged and differs
 * only in the attributes placed on it.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Common;

namespace Welvidor.BelviLix.Developer
{
    [ARevDatasetDemand(false)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevIgnoreViewChecking(true)]
    [ARevVirtualDbCategories(28)]
    public class CExtSaveVirtualDb : CExtBaseCommand
    {
        #region Constructors
        public CExtSaveVirtualDb()
            : base()
        {
        }
        #endregion

        /// <summary>
        /// Saves the virtual database of the command's categories and tells where.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            // GetType() returns the runtime class, so when CExtQmodelExtractor runs, it is that
            // subclass, not this class, that is passed to the save.
            TaskDialog.Show("BelviLix", "The virtual database is saved in " + CRevVirtualDb.save(m_document, GetType()) + ".");
            return true;
        }
    } // End of class CExtSaveVirtualDb

    // Q-model extractor command
    [ARevDatasetDemand(false)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [ARevIgnoreViewChecking(true)]
    public class CExtQmodelExtractor : CExtSaveVirtualDb
    {
        #region Constructors
        /// <summary>
        /// Declares no behaviour of its own and runs the inherited performCommandTasks; it carries
        /// no ARevVirtualDbCategories attribute of its own.
        /// </summary>
        public CExtQmodelExtractor()
            : base()
        {
        }
        #endregion
    }

} // End of namespace Welvidor.BelviLix.Developer
