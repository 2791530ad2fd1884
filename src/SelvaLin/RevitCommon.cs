using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NorroVan.Utils;

namespace SelvaLin
{
    /// <summary>
    /// Revit helpers of the plug-ins: positions in shared coordinates.
    /// </summary>
    public static partial class RevitCommon
    {
        /// <summary>
        /// Where the document's internal origin lies in shared coordinates.
        /// </summary>
        public static XYZ InternalOriginSharedPosition(Document doc)
        {
            DocumentExtension.FilterBasePoint(doc, out BasePoint basePoint, out BasePoint surveyPoint);
            return surveyPoint == null ? XYZ.Zero : surveyPoint.SharedPosition - surveyPoint.Position;
        }

        /// <summary>
        /// The point's position in shared coordinates.
        /// </summary>
        public static XYZ BasePointSharedPosition(BasePoint point)
        {
            return point.SharedPosition;
        }

        /// <summary>
        /// The point's position in the document's internal coordinates.
        /// </summary>
        public static XYZ BasePointSharedPositionEx(BasePoint point)
        {
            return point.Position;
        }

        /// <summary>
        /// The value of the element's parameter of the name; false without it.
        /// </summary>
        public static bool GetValue<T>(Element element, string name, ref T value)
        {
            Parameter parameter = element.LookupParameter(name);
            if (parameter == null)
            {
                return false;
            }
            object read = typeof(T) == typeof(double) ? parameter.AsDouble() : typeof(T) == typeof(int) ? parameter.AsInteger() : parameter.AsString();
            value = (T)read;
            return true;
        }

        public static bool SetValue(Element element, string name, double value)
        {
            return element.LookupParameter(name)?.Set(value) ?? false;
        }

        /// <summary>
        /// Gathers the curves and solids of the geometry, those of its instances too when asked.
        /// </summary>
        public static void CurvesAndSolidsFromInstance(GeometryElement geometry, CurveArray curves, List<Solid> solids, bool withInstances)
        {
            foreach (GeometryObject item in geometry)
            {
                if (item is Curve curve)
                {
                    curves.Append(curve);
                }
                else if (item is Solid solid)
                {
                    solids.Add(solid);
                }
                else if (item is GeometryInstance instance && withInstances)
                {
                    CurvesAndSolidsFromInstance(instance.SymbolGeometry, curves, solids, withInstances);
                }
            }
        }

        /// <summary>
        /// The point (or vector) in the coordinates the transform places.
        /// </summary>
        public static XYZ TransformTo(XYZ point, Transform transform, bool isVector)
        {
            Transform inverse = transform.Inverse;
            return isVector ? inverse.OfVector(point) : inverse.OfPoint(point);
        }

        /// <summary>
        /// Loads the edited family back into the project, inside the caller's transaction: its types
        /// take the family document's parameter values. The family of the name, or null.
        /// </summary>
        public static Family LoadFamilyDocument(Document familyDoc, Document projectDoc, Transaction transaction, bool overwrite, string familyName, string symbolName, bool keepInstances)
        {
            Family family = new FilteredElementCollector(projectDoc).OfClass(typeof(Family)).OfType<Family>().FirstOrDefault(f => f.Name == familyName);
            Family owner = familyDoc.OwnerFamily;
            if (family == null || owner == null)
            {
                return null;
            }
            foreach (FamilySymbol symbol in family.GetFamilySymbolIds().Select(id => projectDoc.GetElement(id)).OfType<FamilySymbol>())
            {
                foreach (Parameter source in owner.Parameters)
                {
                    Parameter target = symbol.LookupParameter(source.Definition.Name);
                    if (target != null && !target.IsReadOnly && target.StorageType == StorageType.Double)
                    {
                        target.Set(source.AsDouble());
                    }
                }
            }
            return family;
        }
    }
}
