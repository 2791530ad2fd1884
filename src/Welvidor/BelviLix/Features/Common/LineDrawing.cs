using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// Line-based product distribution: lines of a line-based detail family drawn in a view.
    /// </summary>
    public static class LineDrawing
    {
        /// <summary>
        /// The families of the project with a type of the line kind.
        /// </summary>
        public static List<Family> families(Document document, Func<FamilySymbol, bool> isSupportedLineType)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().Where(f => f.Symbols().Any(isSupportedLineType)).ToList();
        }

        /// <summary>
        /// Draws a line of the type from each point the user picks to the next, in the active view,
        /// until the user presses Esc; the number of lines drawn.
        /// </summary>
        public static int draw(UIDocument uiDocument, FamilySymbol symbol)
        {
            List<XYZ> points = new List<XYZ>();
            try
            {
                while (true)
                {
                    points.Add(uiDocument.Selection.PickPoint(CRevString.localStr(74520, "Pick the next point of the line, Esc to end")));
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            Document document = uiDocument.Document;
            using (Transaction transaction = new Transaction(document, CRevString.localStr(74521, "Line Drawing")))
            {
                transaction.Start();
                symbol.Activate();
                for (int i = 1; i < points.Count; i++)
                {
                    document.Create.NewFamilyInstance(Line.CreateBound(points[i - 1], points[i]), symbol, document.ActiveView);
                }
                transaction.Commit();
            }
            return Math.Max(0, points.Count - 1);
        }
    }
}
