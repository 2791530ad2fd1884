using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Element;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// An element with what BelviLix reads of it beside its parameters: its part class and kind.
    /// </summary>
    public class CRevDetailedElement : CRevElement
    {
        public CRevDetailedElement(Autodesk.Revit.DB.Element element) : base(element)
        {
        }

        /// <summary>
        /// The product part class of the element or its type; -1 when it has none.
        /// </summary>
        public int PartTypeQpd
        {
            get
            {
                Parameter parameter = new CRevElementSettings(element).find(CParamDefs.name(CSharedParamId.PartClassId));
                return parameter == null || !parameter.HasValue ? -1 : parameter.AsInteger();
            }
        }

        /// <summary>
        /// Whether the element is a segment: a duct, pipe, cable tray or conduit.
        /// </summary>
        public bool isCurve()
        {
            return element is MEPCurve;
        }

        /// <summary>
        /// Whether the element is a fitting: a family instance of a fitting family.
        /// </summary>
        public bool isFitting()
        {
            return (element as FamilyInstance)?.MEPModel is MechanicalFitting;
        }

        /// <summary>
        /// Whether the element is a product made outside the dataset: its type names no
        /// manufacturer.
        /// </summary>
        public bool isNonDataset3rdPartyProduct()
        {
            return string.IsNullOrEmpty(new CRevElementSettings(element).value(CParamDefs.name(CSharedParamId.ManufacturerParamId)));
        }
    }
}
