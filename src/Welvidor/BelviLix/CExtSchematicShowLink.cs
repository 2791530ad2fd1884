/*
 * Moves from a linked element to its partners. One element is taken from the selection or a pick,
 * with isLinked filtering the candidates. partners lists what it is linked with. The first
 * partner's owner view becomes active when it differs from the current one, and all partners are
 * then selected and shown.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;

namespace Welvidor.BelviLix {
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.SchematicShowLink)]
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[ARevDatasetDemandAttribute(false)]
	[ARevValidViewTypeAttribute(new Autodesk.Revit.DB.ViewType[] { Autodesk.Revit.DB.ViewType.FloorPlan, Autodesk.Revit.DB.ViewType.CeilingPlan, Autodesk.Revit.DB.ViewType.EngineeringPlan, Autodesk.Revit.DB.ViewType.AreaPlan, Autodesk.Revit.DB.ViewType.Elevation, Autodesk.Revit.DB.ViewType.Section, Autodesk.Revit.DB.ViewType.ThreeD, Autodesk.Revit.DB.ViewType.DraftingView, Autodesk.Revit.DB.ViewType.Legend, Autodesk.Revit.DB.ViewType.Detail })]
	public class CExtSchematicShowLink : CExtBaseCommand {
		/// <summary>
		/// Selects what the selected or picked element is linked with: a symbol's model element, or
		/// a model element's symbols, whose view is opened.
		/// </summary>
		private protected override bool performCommandTasks() {
			// Indexing with [0] needs selectedOrPicked to return at least one element. The false
			// argument differs from the true passed by the assembly and delete commands.
			Element element = CRevSchematicLink.selectedOrPicked(m_uiDocument, CRevSchematicLink.isLinked, "Pick a linked symbol or model element", false)[0];
			List<Element> partners = CRevSchematicLink.partners(element);
			// Only the first partner's owner view is looked at. A model element has no owner view,
			// so GetElement yields no View and the active view stays as it is.
			View view = m_document.GetElement(partners[0].OwnerViewId) as View;
			if (view != null && view.Id != m_document.ActiveView.Id) {
				m_uiDocument.ActiveView = view;
			}
			List<ElementId> ids = partners.Select(e => e.Id).ToList();
			m_uiDocument.Selection.SetElementIds(ids);
			// ShowElements runs after the view switch, so it brings the partners into the view
			// that was just made active.
			m_uiDocument.ShowElements(ids);
			return true;
		}
	}
}
