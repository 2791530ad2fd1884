/*
 * Product data handling for an electrical category, built on the family-product base class. It
 * extends the clearing of type and instance parameters. The base class clears first; then, when
 * isRemoveAllZallanexElectricData is set, five more shared parameters are reset: the product URL,
 * the product information URL, a measurement variant of each, and the manufacturer. A null
 * element, or one that is no longer valid, is turned away with false before any parameter is
 * touched.
 */
using System;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// BelviLix Revit electrical product data class.
    /// </summary>
    class CRevElectricalProducts : Welvidor.BelviLix.CRevFamilyProducts
    {
        /// <summary>
        /// The document and category go to the base class unchanged; this class adds no state of
        /// its own.
        /// </summary>
        public CRevElectricalProducts(Document doc, BuiltInCategory cat)
               : base(doc, cat)
        {
        }

        /// <summary>
        /// Clears Type parameters
        /// </summary>
        /// <param name="type">Data</param>
        /// <returns>true or false</returns>
        protected override bool clearTypeParameters(ElementType type)
        {
            // A null type returns false at once, without calling the base class.
            if (type == null)
                return false;
            //Make sure that element is valid
            if (!type.IsValidObject)
            {
                GC.KeepAlive(this);
                return false;
            }
            // The base clearing runs first. Its result is what this method returns, so the resets
            // below never change the outcome.
            bool retVal = base.clearTypeParameters(type);

            using (Welvidor.RevitCommonUtils.CElementParameters eparams = new Welvidor.RevitCommonUtils.CElementParameters(type))
            {
                // The extra resets happen only when the flag is set; otherwise only the base
                // clearing applies.
                if (isRemoveAllZallanexElectricData)
                {
                    // Each reset opens its own parameter wrapper on the type, and the using block
                    // disposes it right after that one reset.
                    using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(type))
                        p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductURLParamId);

                    using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(type))
                        p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductURLMeasurementParamId);

                    using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(type))
                        p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductInformationURLParamId);

                    using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(type))
                        p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductInformationURLMeasurementParamId);

                    using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(type))
                        p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ManufacturerParamId);
                }

                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// Clears instance parameters
        /// </summary>
        /// <param name="instance">Data</param>
        /// <returns>true or false</returns>
        protected override bool clearInstanceParameters(Element instance)
        {
            // A null instance returns false, just as in the type version.
            if (instance == null)
                return false;
            //Make sure that element is valid
            if (!instance.IsValidObject)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Unlike the type version, the base result is ignored here. Any valid instance ends
            // with true.
            base.clearInstanceParameters(instance);

            // Same five resets as for types, applied to the instance and guarded by the same flag.
            if (isRemoveAllZallanexElectricData)
            {
                using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(instance))
                    p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductURLParamId);

                using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(instance))
                    p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductURLMeasurementParamId);

                using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(instance))
                    p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductInformationURLParamId);

                using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(instance))
                    p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ProductInformationURLMeasurementParamId);

                using (Welvidor.RevitCommonUtils.CElementParameters p = new Welvidor.RevitCommonUtils.CElementParameters(instance))
                    p.resetValue(Welvidor.RevitCommonUtils.CSharedParamId.ManufacturerParamId);
            }

            GC.KeepAlive(this);
            // Reached only for a valid instance, so true here says nothing about whether the base
            // clearing or the resets worked.
            return true;
        }
    }
}
