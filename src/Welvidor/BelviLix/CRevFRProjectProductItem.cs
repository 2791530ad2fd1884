using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A product of the FR dataset's tree, filtered by its user code and manufacturer.
    /// </summary>
    internal class CRevFRProjectProductItem : CRevProjectProductItem
    {
        public CRevFRProjectProductItem(Element element, bool hasInstances)
            : base(element, hasInstances)
        {
        }

        /// <summary>
        /// Whether the type is a component, a duct or pipe accessory, which the tree lists as a
        /// product of its own.
        /// </summary>
        public static bool isComponentType(FamilySymbol symbol)
        {
            BuiltInCategory category = symbol.Category?.BuiltInCategory ?? BuiltInCategory.INVALID;
            return category == BuiltInCategory.OST_DuctAccessory || category == BuiltInCategory.OST_PipeAccessory;
        }

        public String userCode { get; set; }

        public String manufacturer { get; set; }
    }
}
