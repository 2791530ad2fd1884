/*
 * Deletes the chosen objects together with what they are linked to. The selection or pick rejects
 * element types and views, and objectOf expands each chosen element into the elements to remove.
 * Their Ids are deduplicated and deleted in one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix {
	/// <summary>
	/// Besides the plan, elevation and drafting kinds, this list also admits Section and ThreeD
	/// views, which Align and Create Assembly do not list.
	/// </summary>
	[ARevValidViewTypeAttribute(new Autodesk.Revit.DB.ViewType[] { Autodesk.Revit.DB.ViewType.FloorPlan, Autodesk.Revit.DB.ViewType.CeilingPlan, Autodesk.Revit.DB.ViewType.EngineeringPlan, Autodesk.Revit.DB.ViewType.AreaPlan, Autodesk.Revit.DB.ViewType.Elevation, Autodesk.Revit.DB.ViewType.Section, Autodesk.Revit.DB.ViewType.Legend, Autodesk.Revit.DB.ViewType.Detail, Autodesk.Revit.DB.ViewType.DraftingView, Autodesk.Revit.DB.ViewType.ThreeD })]
	[ARevDatasetDemandAttribute(false)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.SchematicDeleteObject)]
	public class CExtSchematicDeleteObject : CExtBaseCommand {
		/// <summary>
		/// Deletes the selected or picked objects: a model element with all its symbols, whichever of
		/// them is chosen; a symbol without a link alone.
		/// </summary>
		private protected override bool performCommandTasks() {
			List<Element> elements = CRevSchematicLink.selectedOrPicked(m_uiDocument, e => !(e is ElementType) && !(e is View), "Pick the objects to delete", true);
			// A model element and one of its symbols, both chosen, expand to overlapping sets.
			// Distinct leaves each Id once in the list handed to Delete.
			List<ElementId> ids = elements.SelectMany(CRevSchematicLink.objectOf).Select(e => e.Id).Distinct().ToList();
			// An empty list returns false before any transaction starts.
			if (ids.Count == 0) {
				return false;
			}
			using (Transaction t = new Transaction(m_document, "Delete Object")) {
				t.Start();
				m_document.Delete(ids);
				t.Commit();
			}
			return true;
		}
	}
}
