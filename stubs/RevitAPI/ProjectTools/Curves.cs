// Revit's stand-in: what the converter creates beside ducts and pipes: flexible ducts and pipes and their
// types (their location is the line from the first point to the last), cable trays, and duct and pipe insulation, which
// keeps its host (props "host") and thickness (RBS_REFERENCE_INSULATION_THICKNESS).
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

    public partial class DuctInsulationType : ElementType
    {
        public DuctInsulationType() { m_category = BuiltInCategory.OST_DuctInsulations; }
    }

    public partial class DuctInsulation : Element
    {
        public DuctInsulation() { m_category = BuiltInCategory.OST_DuctInsulations; }
        public static DuctInsulation Create(Document document, ElementId ductOrContentElementId, ElementId ductInsulationTypeId, double thickness)
            => InsulationFactory.create(new DuctInsulation(), document, ductOrContentElementId, ductInsulationTypeId, thickness);
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class FlexPipe
    {
        public static FlexPipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, IList<XYZ> points)
            => MEPCurveFactory.create(new FlexPipe(), document, systemTypeId, pipeTypeId, levelId, points.First(), points.Last(), "Flex Pipe");
    }

    public partial class FlexPipeType : MEPCurveType { }

    public partial class PipeInsulationType : ElementType
    {
        public PipeInsulationType() { m_category = BuiltInCategory.OST_PipeInsulations; }
    }

    public partial class PipeInsulation : Element
    {
        public PipeInsulation() { m_category = BuiltInCategory.OST_PipeInsulations; }
        public static PipeInsulation Create(Document document, ElementId pipeOrContentElementId, ElementId pipeInsulationTypeId, double thickness)
            => InsulationFactory.create(new PipeInsulation(), document, pipeOrContentElementId, pipeInsulationTypeId, thickness);
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTray
    {
        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId level)
            => MEPCurveFactory.create(new CableTray(), document, null, cableTrayType, level, startPoint, endPoint, "Cable Tray");
    }
}

namespace Autodesk.Revit.DB
{
    internal static class InsulationFactory
    {
        internal static T create<T>(T insulation, Document document, ElementId hostId, ElementId typeId, double thickness) where T : Element
        {
            document.checkModifiable();
            if (!(document.GetElement(hostId) is MEPCurve)) throw new Exceptions.ArgumentException("The host is not a duct or a pipe.");
            insulation.m_typeId = typeId;
            insulation.m_props["host"] = hostId.Value;
            insulation.SetBuiltIn(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, thickness);
            document.addElement(insulation, document.GetElement(typeId)?.Name ?? "");
            return insulation;
        }
    }
}
