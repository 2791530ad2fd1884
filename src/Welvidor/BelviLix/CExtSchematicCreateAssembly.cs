/*
 * Builds a Revit assembly. The candidates are kept only when modelElementOf finds a model element
 * for them, and each is replaced by that model element. Duplicates are then dropped by Id, and the
 * rest become the members of one AssemblyInstance created in a transaction. The new assembly then
 * becomes the selection.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix {
	/// <summary>
	/// Unlike Align, Delete Object and Show Link, whose classes carry a false dataset demand, this
	/// command demands a dataset and also carries a dataset save demand.
	/// </summary>
	[ARevDatasetDemandAttribute(true)]
	[ARevValidViewTypeAttribute(new Autodesk.Revit.DB.ViewType[] { Autodesk.Revit.DB.ViewType.DraftingView, Autodesk.Revit.DB.ViewType.FloorPlan, Autodesk.Revit.DB.ViewType.CeilingPlan, Autodesk.Revit.DB.ViewType.EngineeringPlan, Autodesk.Revit.DB.ViewType.AreaPlan, Autodesk.Revit.DB.ViewType.Elevation, Autodesk.Revit.DB.ViewType.Legend, Autodesk.Revit.DB.ViewType.Detail })]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[ARevDatasetSaveDemandAttribute(true, 66284)]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.SchematicCreateAssembly)]
	public class CExtSchematicCreateAssembly : CExtBaseCommand {
		/// <summary>
		/// Makes an assembly of the selected or picked model elements, a symbol standing for its
		/// model element; the assembly is named after the first element's category.
		/// </summary>
		private protected override bool performCommandTasks() {
			// A symbol and its model element chosen together, or two symbols of one element, map
			// to the same Id. GroupBy keeps the first occurrence, so each element is passed to
			// Create once, in pick order.
			List<Element> members = CRevSchematicLink.selectedOrPicked(m_uiDocument, e => CRevSchematicLink.modelElementOf(e) != null, "Pick the elements of the assembly", true)
				.Select(CRevSchematicLink.modelElementOf).GroupBy(e => e.Id).Select(g => g.First()).ToList();
			// Nothing usable was chosen: no transaction is opened and the command reports false.
			if (members.Count == 0) {
				return false;
			}
			AssemblyInstance assembly;
			using (Transaction t = new Transaction(m_document, "Create Assembly")) {
				t.Start();
				// members[0] is the first kept element in pick order, so its category names the
				// assembly. The count check above guarantees that it exists.
				assembly = AssemblyInstance.Create(m_document, members.Select(e => e.Id).ToList(), members[0].Category.Id);
				t.Commit();
			}
			// The selection is replaced by the new assembly alone, after the commit.
			m_uiDocument.Selection.SetElementIds(new List<ElementId> { assembly.Id });
			return true;
		}
	}
}
