using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Brings a schematic view up to date with the model: through each mapping of the schematic
    /// settings, the values of the symbols' parameters and of their model elements' parameters are
    /// copied the way the mapping runs.
    /// </summary>
    public static class CRevSchematicDiagram
    {
        /// <summary>
        /// Copies the mapped values between the view's linked symbols and their model elements; the
        /// number of values written. A mapping applies to a model element of one of its categories
        /// (or part classes). Summing, a symbol linked to a group of devices gets the sum of the
        /// values of the group's members of the mapping's categories; copying to group elements,
        /// the value a symbol gets goes to the other elements of its symbol group as well.
        /// </summary>
        public static int update(View view, IList<ParameterMapItemVM> mappings)
        {
            int written = 0;
            foreach (Element symbol in new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType().Where(CRevSchematicLink.isSymbol).ToList())
            {
                Element model = CRevSchematicLink.linkedElement(symbol);
                if (model == null)
                {
                    continue;
                }
                foreach (ParameterMapItemVM mapping in mappings)
                {
                    mapping.GetParameterIds(out string source, out string target);
                    if (mapping.SumGroupValue && model is Group group)
                    {
                        List<Parameter> values = group.GetMemberIds().Select(view.Document.GetElement).Where(e => applies(mapping, e))
                            .Select(e => parameter(e, source)).Where(p => p != null && p.HasValue).ToList();
                        written += values.Count > 0 && setSum(parameter(symbol, target), values.Sum(numberOf)) ? 1 : 0;
                    }
                    else if (applies(mapping, model))
                    {
                        Element from = mapping.FromLocal ? model : symbol;
                        List<Element> to = mapping.FromLocal ? groupOf(symbol, mapping.CopyValueToGroupElements) : new List<Element> { model };
                        written += to.Count(e => set(parameter(e, target), parameter(from, source)));
                    }
                }
            }
            return written;
        }

        /// <summary>
        /// Whether the mapping applies to the element: one of its categories is the element's
        /// category, or its part class.
        /// </summary>
        public static bool applies(ParameterMapItemVM mapping, Element element)
        {
            long category = element.Category == null ? 0 : ElemId.GetValue(element.Category.Id);
            return mapping.Categories.Any(c => c.Id == category || (c.Id > 0 && new CRevDetailedElement(element).PartTypeQpd == c.Id));
        }

        /// <summary>
        /// Gives the target the source's value: as text to a text parameter, as a number to a
        /// number parameter (from text it reads); false when nothing could be written.
        /// </summary>
        public static bool set(Parameter target, Parameter source)
        {
            if (target == null || source == null || target.IsReadOnly || !source.HasValue)
            {
                return false;
            }
            bool number = source.StorageType == StorageType.Double || source.StorageType == StorageType.Integer;
            switch (target.StorageType)
            {
                case StorageType.String:
                    return target.Set(source.StorageType == StorageType.String ? source.AsString() : source.AsValueString());
                case StorageType.Double:
                    return number ? target.Set(numberOf(source)) : target.SetValueString(source.AsString() ?? source.AsValueString());
                case StorageType.Integer:
                    return number ? target.Set((int)System.Math.Round(numberOf(source))) : target.SetValueString(source.AsString() ?? source.AsValueString());
                case StorageType.ElementId:
                    return source.StorageType == StorageType.ElementId && target.Set(source.AsElementId());
            }
            return false;
        }

        private static double numberOf(Parameter parameter)
        {
            return parameter.StorageType == StorageType.Integer ? parameter.AsInteger() : parameter.AsDouble();
        }

        private static bool setSum(Parameter target, double sum)
        {
            if (target == null || target.IsReadOnly)
            {
                return false;
            }
            switch (target.StorageType)
            {
                case StorageType.Double:
                    return target.Set(sum);
                case StorageType.Integer:
                    return target.Set((int)System.Math.Round(sum));
                case StorageType.String:
                    return target.Set(sum.ToString(CultureInfo.InvariantCulture));
            }
            return false;
        }

        /// <summary>
        /// The element's parameter of the identifier, else its type's.
        /// </summary>
        private static Parameter parameter(Element element, string identifier)
        {
            Element type = element.Document.GetElement(element.GetTypeId());
            return CRevParameterItemVM.find(element, identifier) ?? (type == null ? null : CRevParameterItemVM.find(type, identifier));
        }

        /// <summary>
        /// The symbol, and when asked the other members of its group.
        /// </summary>
        private static List<Element> groupOf(Element symbol, bool wholeGroup)
        {
            Group group = symbol.Document.GetElement(symbol.GroupId) as Group;
            if (!wholeGroup || group == null)
            {
                return new List<Element> { symbol };
            }
            return group.GetMemberIds().Select(symbol.Document.GetElement).ToList();
        }
    }
}
