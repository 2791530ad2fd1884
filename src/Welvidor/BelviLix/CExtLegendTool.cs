/*
 * Builds the element type lists behind a legend. filterElementsByStatus drops elements whose
 * status rules them out, typesFromInstances groups instances into one CRevLegendElementType per
 * type id, and removeDuplicateTypes folds family-symbol entries of the same family into one. The
 * list types fit end to end: the filter returns the element list that the grouping takes, and the
 * grouping returns the type list taken by the merge and by CRevParameterComparer, which orders
 * types by a BOM property's text. CRevSplitLegendData pairs a view name with legend items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;

using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Con;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.Models;
using Welvidor.BelviLix.Models.Common;
using Welvidor.BelviLix.UIAdapters;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Welvidor.BelviLix.GUI.Views.ViewModel;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Exceptions;
using Welvidor.RevitAPI.Wrap;
using Welvidor.BelviLix.Log;
using Welvidor.BelviLix.SelectionBox;
using Autodesk.Revit.DB.Plumbing;

using Welvidor.BelviLix.Common.Element;
using Welvidor.BelviLix.GUI.Dialogs.Control.Legend;
using Welvidor;
using Welvidor.BelviLix.Features.Common;
using static MCREV.MrvGlobal;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Plain holder that pairs a view name with the legend items for it.
    /// </summary>
    internal class CRevSplitLegendData
    {
        private string m_viewName;
        private List<CRevLegendElementType> m_legendItems;

        public string viewName {
            get { return m_viewName; }
            set { m_viewName = value; }
        }

        public List<CRevLegendElementType> legendItems {
            get { return m_legendItems; }
            set { m_legendItems = value; }
        }
    }

    [ARevIgnoreViewChecking(true)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    [CommandId(CommandId.LegendTool)]
    [ARevVirtualDbContentId(VirtualDataContentId.Systems)]
    [ARevDatasetDemand(true)]
    public partial class CExtLegendTool : CExtBaseCommand {
        /// <summary>
        /// Set once by the static constructor, so every instance in one session shares the same id.
        /// </summary>
        protected static string m_VmId;

        static CExtLegendTool() {
            m_VmId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Merges family symbols by family, not by type: the first symbol of a family keeps its
        /// entry, and later symbols of that family only add their non-null elements to it and then
        /// drop out. Non-symbol types stay as they are and come after the merged ones. E.g. A1 and
        /// A2 of family A, B1 of family B and a pipe type P give A1 (with A2's elements), B1, P.
        /// </summary>
        protected List<CRevLegendElementType> removeDuplicateTypes(List<CRevLegendElementType> types) {
            CRevLegendElementType type = null;
            ElementId id = null;

            Dictionary<long, CRevLegendElementType> typeHash = new Dictionary<long, CRevLegendElementType>();
            List<CRevLegendElementType> others = new List<CRevLegendElementType>();

            CRevLegendElementType typeTmp = null;

            Autodesk.Revit.DB.FamilySymbol famSymbol = null;
            Autodesk.Revit.DB.Family fam = null;

            foreach (CRevLegendElementType t in types) {
                type = t;

                // Null entries, symbols without a family and invalid family ids are left out of
                // the result.
                if (type == null)
                    continue;

                famSymbol = type.elemType as FamilySymbol;

                if (famSymbol != null) {
                    // symbol.
                    fam = famSymbol.Family;

                    if (fam == null) {
                        // family missing. Leave type out.
                        continue;
                    }

                    id = fam.Id;

                    if (id == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId) {
                        continue;
                    }

                    typeTmp = null;
                    if (!typeHash.TryGetValue(ElemId.GetValue(id), out typeTmp) || null == typeTmp) {
                        typeHash[ElemId.GetValue(id)] = type;
                    }
                    else {
                        foreach (CRevElement e in type.elements) {
                            // Skip null pointers.
                            if (e != null) {
                                typeTmp.elements.Add(e);
                            }
                        }
                    }
                }
                else {
                    others.Add(type);
                }
            }

            // Merged entries come first, in dictionary order, then the other types in input order.
            List<CRevLegendElementType> result = new List<CRevLegendElementType>();
            result.AddRange(typeHash.Values);
            result.AddRange(others);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Groups instances by type id; e.g. three pipes of type T1 and one of T2 give T1 with
        /// three elements and T2 with one. A null list gives an empty list.
        /// </summary>
        protected List<CRevLegendElementType> typesFromInstances(List<Element> instances) {
            ElementId id = null;

            Element elem = null;
            // only for ordered list usage transformation to List from dicitionary
            Dictionary<long, CRevLegendElementType> typeHash = null;
            ElementType elemType = null;
            CRevLegendElementType type = null;
            List<CRevLegendElementType> typeList = null;


            if (instances == null) {
                return new List<CRevLegendElementType>();
            }

            typeHash = new Dictionary<long, CRevLegendElementType>();

            foreach (Element t in instances) {
                elem = t;

                if (elem == null) {
                    continue;
                }

                id = elem.GetTypeId();

                if (id == null || id == Autodesk.Revit.DB.ElementId.InvalidElementId) {
                    continue;
                }

                type = null;
                if (!typeHash.TryGetValue(ElemId.GetValue(id), out type) || type == null) {
                    // The type element is fetched only the first time its id is seen; an id that
                    // does not resolve to an ElementType skips the instance.
                    elemType = m_document.GetElement(id) as Autodesk.Revit.DB.ElementType;

                    if (elemType == null) {
                        continue;
                    }

                    type = new CRevLegendElementType(elemType);
                    typeHash[ElemId.GetValue(id)] = type;
                }

                // Each instance is wrapped in a new CRevElement and added to its type's entry.
                type.elements.Add(new CRevElement(elem));
            }

            typeList = new List<CRevLegendElementType>();
            typeList.AddRange(typeHash.Values);


            GC.KeepAlive(this);
            return typeList;
        }

        /// <summary>
        /// Keeps, in input order, only the non-null elements that canUseElementStatusWithLegend
        /// accepts; unlike typesFromInstances, a null list gives null back.
        /// </summary>
        protected List<Element> filterElementsByStatus(List<Element> elems) {
            Element elem;
            CRevDocument doc = null;
            List<Element> ret = null;

            if (elems == null) {
                return null;
            }

            // The document wrapper is fetched once and used for every element.
            doc = CRevDocument.get(m_document);
            ret = new List<Element>();

            foreach (Element elem_ in elems) {
                elem = elem_;

                if (elem == null) {
                    continue;
                }

                if (!canUseElementStatusWithLegend(doc, elem)) {
                    continue;
                }

                ret.Add(elem);
            }

            GC.KeepAlive(this);
            return ret;
        }
    }

    /// <summary>
    /// Orders legend types by one BOM property's value, taken as text.
    /// </summary>
    internal class CRevParameterComparer : IComparer<CRevLegendElementType>
    {
        private string m_parameterName;
        private MrvBOM.CBomProperty m_bomProp;

        public CRevParameterComparer(MrvBOM.CBomProperty bomProp) {
            m_bomProp = bomProp;
        }

        /// <summary>
        /// Orders the types by their values of the property, as text.
        /// </summary>
        public int Compare(CRevLegendElementType x, CRevLegendElementType y) {
            // Compares with current culture rules, so the order can change with the session's
            // culture; stringParam never returns null, and types without a value sort first as
            // empty strings.
            return string.Compare(stringParam(x.elemType), stringParam(y.elemType), StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Tests the property kind in a fixed order: shared parameter by GUID, type name, part
        /// type, manufacturer, then any other Revit property; the first match decides.
        /// </summary>
        internal string stringParam(ElementType elemType) {
            string value = string.Empty;
            Parameter param = null;
            MrvProperty.CProperty prop = m_bomProp.property();

            if (prop.idType() == MrvProperty.CProperty.PropertyIdType.SharedParameter) {
                string guidText = mrvStringToStringEx(prop.guid());
                // new Guid throws a FormatException when the text is not a valid GUID.
                Guid guid = new Guid(guidText);
                param = elemType.get_Parameter(guid);
            }
            else if (prop.id() == CRvtProperty.Id.TypeName) {
                value = elemType.Name;
            }
            else if (prop.id() == CRvtProperty.Id.PartType) {
                value = CRevLegendTable.partType(elemType);
            }
            else if (prop.id() == CRvtProperty.Id.Manufacturer) {
                string manufacturer = string.Empty;
                using (CElementParameters prms = new CElementParameters(elemType)) {
                    prms.tryGetValue<string>(BuiltInParameter.ALL_MODEL_MANUFACTURER, ref manufacturer);
                }
                // A missing manufacturer reads as an empty string.
                value = manufacturer != null ? manufacturer : string.Empty;
            }
            else if (prop.idType() == MrvProperty.CProperty.PropertyIdType.RevitProperty) {
                CRevProperty revProp = new CRevProperty(prop.id(), new CRevElementType(elemType));
                param = revProp.parameter();
            }

            // A parameter gives its text only when it stores a string; a number or id parameter
            // gives an empty string, so all types tie on such a property.
            if (param != null) {
                if (param.StorageType == StorageType.String) {
                    value = param.AsString();
                    if (value == null) {
                        GC.KeepAlive(this);
                        return string.Empty;
                    }
                    return value;
                }
                return string.Empty;
            }

            if (value == null) {
                value = string.Empty;
            }
            GC.KeepAlive(this);
            return value;
        }
    }
}
