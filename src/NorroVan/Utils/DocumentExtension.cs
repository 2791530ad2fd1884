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
        /// The elements of the class T.
        /// </summary>
        public static List<T> GetElements<T>(this Document doc) where T : Element
        {
            return new FilteredElementCollector(doc).OfClass(typeof(T)).OfType<T>().ToList();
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

        /// <summary>
        /// The project base point and the survey point; false when the document lacks one.
        /// </summary>
        public static bool FilterBasePoint(Document doc, out BasePoint basePoint, out BasePoint surveyPoint)
        {
            List<BasePoint> points = new FilteredElementCollector(doc).OfClass(typeof(BasePoint)).OfType<BasePoint>().ToList();
            basePoint = points.FirstOrDefault(p => !p.IsShared);
            surveyPoint = points.FirstOrDefault(p => p.IsShared);
            return basePoint != null && surveyPoint != null;
        }

        public static BoundingBoxXYZ GetInstanceBoundingBox(this Element element)
        {
            return element.get_BoundingBox(null);
        }

        /// <summary>
        /// The level's elevation from the internal origin, in millimetres.
        /// </summary>
        public static double GetLevelElevation(this Document doc, Level level)
        {
            return level.ProjectElevation * 304.8;
        }

        /// <summary>
        /// A linked model's level's elevation in the project, in millimetres.
        /// </summary>
        public static double GetLevelElevation(this Document doc, RevitLinkInstance linkInstance, Level level)
        {
            return linkInstance.GetTransform().OfPoint(new XYZ(0, 0, level.ProjectElevation)).Z * 304.8;
        }

        public static XYZ GetLocationPoint(this Element element)
        {
            return (element.Location as LocationPoint)?.Point;
        }

        /// <summary>
        /// A point inside the room or space: its location point.
        /// </summary>
        public static XYZ GetSpaceInternalPoint(this Element element)
        {
            return element.GetLocationPoint();
        }

        /// <summary>
        /// The curves of the room's or space's outer boundary, moved by the transform.
        /// </summary>
        public static List<Curve> CreateSpaceBoundaryLines(this Element element, Transform transform)
        {
            IList<BoundarySegment> loop = (element as SpatialElement)?.GetBoundarySegments(new SpatialElementBoundaryOptions()).FirstOrDefault();
            return loop?.Select(s => s.GetCurve().CreateTransformed(transform)).ToList() ?? new List<Curve>();
        }

        /// <summary>
        /// The curves join the same two points, either way round.
        /// </summary>
        public static bool AreCurvesEqual(this Curve a, Curve b)
        {
            XYZ a0 = a.GetEndPoint(0), a1 = a.GetEndPoint(1), b0 = b.GetEndPoint(0), b1 = b.GetEndPoint(1);
            return (IsEqualEx(a0, b0) && IsEqualEx(a1, b1)) || (IsEqualEx(a0, b1) && IsEqualEx(a1, b0));
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items.ToList())
            {
                action(item);
            }
        }
    }
}
