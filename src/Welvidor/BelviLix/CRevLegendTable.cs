using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A legend drawn as a table in a drafting view: a title row with the columns' titles and the
    /// count, then a row for each legend item, with the item's symbol when it is a drafting symbol.
    /// </summary>
    internal static class CRevLegendTable
    {
        /// <summary>
        /// The part type of the type's family, as Revit names it; empty for a type without a family
        /// or a family without a part type.
        /// </summary>
        public static string partType(ElementType elemType)
        {
            Parameter partType = (elemType as FamilySymbol)?.Family?.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            return partType == null || !partType.HasValue ? string.Empty : ((Autodesk.Revit.DB.PartType)partType.AsInteger()).ToString();
        }

        /// <summary>
        /// Draws the legend into the drafting view of its name, made anew or emptied of what an
        /// earlier legend drew there.
        /// </summary>
        public static ViewDrafting draw(Document document, CRevSplitLegendData legend, List<MrvBOM.CBomProperty> columns, ElementId draftingType, ElementId textType)
        {
            ViewDrafting view = new FilteredElementCollector(document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().FirstOrDefault(v => v.Name == legend.viewName);
            if (view == null)
            {
                view = ViewDrafting.Create(document, draftingType);
                view.Name = legend.viewName;
            }
            else
            {
                document.Delete(new FilteredElementCollector(document).WherePasses(new ElementOwnerViewFilter(view.Id)).ToElementIds());
            }
            List<string> titles = columns.Select(column => column.title()).Concat(new[] { "Count" }).ToList();
            writeRow(document, view.Id, textType, 0, titles);
            for (int row = 0; row < legend.legendItems.Count; row++)
            {
                CRevLegendElementType item = legend.legendItems[row];
                List<string> texts = columns.Select(column => new CRevParameterComparer(column).stringParam(item.elemType)).ToList();
                texts.Add(item.elements.Count.ToString());
                writeRow(document, view.Id, textType, row + 1, texts);
                FamilySymbol symbol = item.elemType as FamilySymbol;
                if (symbol != null && item.elements.Any(e => e.element.ViewSpecific))
                {
                    document.Create.NewFamilyInstance(new XYZ(-sm_symbolWidth / 2, -(row + 1) * sm_rowHeight, 0), symbol, view);
                }
            }
            return view;
        }

        private static void writeRow(Document document, ElementId viewId, ElementId textType, int row, List<string> texts)
        {
            for (int column = 0; column < texts.Count; column++)
            {
                TextNote.Create(document, viewId, new XYZ(column * sm_columnWidth, -row * sm_rowHeight, 0), texts[column], textType);
            }
        }

        private const double sm_rowHeight = 1.0;

        private const double sm_columnWidth = 6.0;

        private const double sm_symbolWidth = 2.0;
    }
}
