// Revit's stand-in: what the converter creates beside ducts, pipes, flexible pipes and cable trays: flexible
// ducts and their types (a flexible duct's location is the line from the first point to the last).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class FlexDuct
    {
        public static FlexDuct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, IList<XYZ> points)
            => MEPCurveFactory.create(new FlexDuct(), document, systemTypeId, ductTypeId, levelId, points.First(), points.Last(), "Flex Duct");
    }

    public partial class FlexDuctType : MEPCurveType { }
}
