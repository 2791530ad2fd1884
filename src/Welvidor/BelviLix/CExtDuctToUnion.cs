/*
 * Joins ducts with union fittings where two of them are connected directly. The ducts come from
 * the current selection or from a pick. In one transaction the code walks every connector of every
 * chosen duct. Each link to another chosen duct is broken, and a union is placed between the two
 * ends.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Welvidor.BelviLix
{
    [ARevVirtualDbCategories(Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting,
                              Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves),
    ARevDatasetDemand(false),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandUnion)]
    public class CExtDuctToUnion : CExtBaseCommand
    {
        /// <summary>
        /// Where two of the selected or picked ducts meet end to end without a fitting, a union
        /// fitting joins them.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            List<Element> ducts = CRevModellingUtil.selectedOrPicked(m_uiDocument, e => e is Duct, CRevString.localStr(74470, "Select the ducts"));
            using (Transaction transaction = new Transaction(m_document, CRevString.localStr(74471, "Duct to Union")))
            {
                transaction.Start();
                foreach (Connector end in ducts.SelectMany(CRevElement.connectors))
                {
                    // The filter keeps only links whose owner is one of the chosen ducts, so links
                    // to fittings and other elements stay as they are. ToList takes a snapshot
                    // before DisconnectFrom changes the refs being read.
                    foreach (Connector other in end.AllRefs.Cast<Connector>().Where(c => ducts.Any(d => d.Id == c.Owner.Id)).ToList())
                    {
                        end.DisconnectFrom(other);
                        m_document.Create.NewUnionFitting(end, other);
                    }
                }
                transaction.Commit();
            }
            // Returns true even when nothing was chosen or no pair was joined.
            return true;
        }
    }
}
