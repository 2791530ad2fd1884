using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Create generic AHU equipment.
    /// </summary>
    [ARevDatasetDemand(true),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),    
    Command.CommandId(Command.CommandId.RevitMVentGenericAHUCommand)]
    public class CExtGenericAHU : CExtBaseCommand
    {
        private ExternalCommandData m_commandData;

        public override Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            m_commandData = commandData;
            return base.Execute(commandData, ref message, elements);
        }

        /// <summary>
        /// Starts the generic AHU plug-in.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            string message = "";
            Autodesk.Revit.UI.Result result = new NorroVan.GenericAHU().Execute(m_commandData, ref message, new ElementSet());
            setStatus(result);
            return result == Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
