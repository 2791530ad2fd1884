/*
 * Aligns schematic symbols in the active view. Both picks accept only what
 * CRevSchematicEdit.isOfView admits for that view: the first pick gives the reference and the
 * second the elements to move. CRevSchematicEdit.align then does the moving inside one
 * transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix {
	[ARevValidViewTypeAttribute(new Autodesk.Revit.DB.ViewType[] { Autodesk.Revit.DB.ViewType.DraftingView, Autodesk.Revit.DB.ViewType.FloorPlan, Autodesk.Revit.DB.ViewType.CeilingPlan, Autodesk.Revit.DB.ViewType.EngineeringPlan, Autodesk.Revit.DB.ViewType.AreaPlan, Autodesk.Revit.DB.ViewType.Elevation, Autodesk.Revit.DB.ViewType.Legend, Autodesk.Revit.DB.ViewType.Detail })]
	[ARevDatasetDemandAttribute(false)]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.SchematicAlign)]
	public class CExtSchematicAlign : CExtBaseCommand {
		/// <summary>
		/// Lines the picked symbols up with the symbol picked first, each in its row or its column;
		/// the lines joined to them follow.
		/// </summary>
		private protected override bool performCommandTasks() {
			View view = m_document.ActiveView;
			// The filter captures the view read once at the start, so the reference pick and the
			// multi-pick test against the same view.
			ElementPredicateFilter ofView = new ElementPredicateFilter(e => CRevSchematicEdit.isOfView(view, e));
			Element reference = m_document.GetElement(m_uiDocument.Selection.PickObject(ObjectType.Element, ofView, "Pick the symbol to align to"));
			List<Element> elements = m_uiDocument.Selection.PickObjects(ObjectType.Element, ofView, "Pick the symbols to align").Select(m_document.GetElement).ToList();
			// The transaction is opened and committed even when the second pick returned nothing.
			using (Transaction t = new Transaction(m_document, "Schematic Align")) {
				t.Start();
				CRevSchematicEdit.align(view, reference, elements);
				t.Commit();
			}
			// The result only reports whether any element was picked, after the transaction has
			// already been committed.
			return elements.Count > 0;
		}
	}
}
