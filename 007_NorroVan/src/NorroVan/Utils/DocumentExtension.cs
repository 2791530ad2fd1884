using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace NorroVan.Utils
{
    /// <summary>
    /// The plug-ins' shortcuts on documents and elements: transactions, collecting, parameter values.
    /// </summary>
    public static class DocumentExtension
    {
        /// <summary>
        /// Runs the action in a transaction of its own; an exception rolls it back and is passed on.
        /// </summary>
        public static void Invoke(this Document doc, Action<Transaction> action, string name)
        {
            using (Transaction transaction = new Transaction(doc, name))
            {
                transaction.Start();
                try
                {
                    action(transaction);
                    transaction.Commit();
                }
                catch (Exception)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// The instances of the class T.
        /// </summary>
        public static List<T> GetElements<T>(this Document doc) where T : Element
        {
            return new FilteredElementCollector(doc).OfClass(typeof(T)).WhereElementIsNotElementType().OfType<T>().ToList();
        }

        /// <summary>
        /// The elements of the category that are of type T: its types or its instances.
        /// </summary>
        public static List<T> GetElements<T>(this Document doc, BuiltInCategory category, bool isElementType = false) where T : Element
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc).OfCategory(category);
            collector = isElementType ? collector.WhereElementIsElementType() : collector.WhereElementIsNotElementType();
            return collector.OfType<T>().ToList();
        }

        public static Parameter GetParameter(this Element element, BuiltInParameter parameter)
        {
            return element.get_Parameter(parameter);
        }

        /// <summary>
        /// The parameter's text, its value as shown when it holds no text; empty without the parameter.
        /// </summary>
        public static string GetParameterString(this Element element, BuiltInParameter parameter)
        {
            Parameter p = element.get_Parameter(parameter);
            return (p?.StorageType == StorageType.String ? p.AsString() : p?.AsValueString()) ?? "";
        }

        public static int GetParameterInt(this Element element, BuiltInParameter parameter)
        {
            return element.get_Parameter(parameter)?.AsInteger() ?? 0;
        }

        public static ElementId GetParameterElementId(this Element element, BuiltInParameter parameter)
        {
            return element.get_Parameter(parameter)?.AsElementId() ?? ElementId.InvalidElementId;
        }

        public static T GetParameterElement<T>(this Element element, BuiltInParameter parameter) where T : Element
        {
            return element.Document.GetElement(element.GetParameterElementId(parameter)) as T;
        }

        /// <summary>
        /// Equal within Revit's short curve tolerance (about 0.8 mm).
        /// </summary>
        public static bool IsEqualEx(double a, double b)
        {
            return Math.Abs(a - b) < 1.0 / 384.0;
        }

        public static bool IsEqualEx(XYZ a, XYZ b)
        {
            return a.DistanceTo(b) < 1.0 / 384.0;
        }
    }
}
