using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Common.Element;
using Welvidor.BelviLix.Features.Common.Utils;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// Asks the user for an element to align a segment to. A picked segment gives the offset of its
    /// centre, top or bottom above the reference level, in millimetres; another element gives the
    /// offset of its bottom. Esc leaves no offset selected.
    /// </summary>
    public class AlignmentOffsetManager
    {
        public AlignmentOffsetManager(UIDocument uiDoc, Level referenceLevel, bool matchJustification = true)
        {
            m_uiDoc = uiDoc;
            m_referenceLevel = referenceLevel;
            MatchJustification = matchJustification;
        }

        /// <summary>
        /// Whether the segment takes the picked segment's justification (centre, top or bottom).
        /// </summary>
        public bool MatchJustification { get; private set; }

        public bool HasOffsetSelected { get; private set; }

        public double RequestAlignment(ref AlignmentTarget target)
        {
            HasOffsetSelected = false;
            Element element;
            try
            {
                element = m_uiDoc.Document.GetElement(m_uiDoc.Selection.PickObject(ObjectType.Element, CRevString.localStr(69216, "Select an element to align to, or press Esc to keep the offset.")));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return 0.0;
            }
            double z;
            if (element is MEPCurve)
            {
                CRevCurveElement curve = new CRevCurveElement(element);
                double center = 0.0;
                curve.getElevation(ref center);
                double half = UnitUtils.ConvertToInternalUnits(curve.outerHeightWithInsulation_mm, UnitTypeId.Millimeters) / 2;
                if (target == AlignmentTarget.Default)
                {
                    target = AlignmentTarget.Center;
                }
                z = center + (curve.level?.Elevation ?? 0.0) + (target == AlignmentTarget.Top ? half : target == AlignmentTarget.Bottom ? -half : 0.0);
            }
            else
            {
                BoundingBoxXYZ box = element.get_BoundingBox(null);
                if (box == null)
                {
                    return 0.0;
                }
                target = AlignmentTarget.Top;
                z = box.Min.Z;
            }
            HasOffsetSelected = true;
            return UnitUtils.ConvertFromInternalUnits(z - (m_referenceLevel?.Elevation ?? 0.0), UnitTypeId.Millimeters);
        }

        private readonly UIDocument m_uiDoc;

        private readonly Level m_referenceLevel;
    }
}
