/*
 * Reads and writes parameters through an element held by an instance, or through static reads that
 * take the element directly. Each public method first resolves a Parameter. A built-in id is
 * resolved with get_Parameter. A shared or project id is resolved by name with LookupParameter,
 * using the name CParamDefs.name gives it. The Parameter then goes to read, write or reset. read
 * picks its conversion from the requested type T; write and reset pick theirs from the parameter's
 * storage type.
 */
using System;
using Autodesk.Revit.DB;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Reads and writes an element's parameters by built-in, shared or project parameter id, or by
    /// name. A value converts to the parameter's storage type; a double with a unit converts from
    /// and to Revit's internal units. A missing parameter reads as not found and leaves the value
    /// as it is.
    /// </summary>
    public class CElementParameters : IDisposable
    {
        public CElementParameters(Element element)
        {
            // Checking here lets every instance method use m_element without a null check of its
            // own.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            m_element = element;
        }

        public bool tryGetValue<T>(BuiltInParameter id, ref T value)
        {
            return read(m_element.get_Parameter(id), ref value, null);
        }

        public bool tryGetValue<T>(CSharedParamId id, ref T value)
        {
            return read(m_element.LookupParameter(CParamDefs.name(id)), ref value, null);
        }

        /// <summary>
        /// With a unit, the internal value is converted before it is returned. For example, a
        /// length stored as 1.0 (feet) and read in millimetres returns 304.8.
        /// </summary>
        public bool tryGetValue(CSharedParamId id, ref double value, ForgeTypeId unit)
        {
            return read(m_element.LookupParameter(CParamDefs.name(id)), ref value, unit);
        }

        public bool setValue<T>(BuiltInParameter id, T value)
        {
            return write(m_element.get_Parameter(id), value, null);
        }

        public bool setValue(BuiltInParameter id, double value, ForgeTypeId unit)
        {
            return write(m_element.get_Parameter(id), value, unit);
        }

        public bool setValue<T>(CSharedParamId id, T value)
        {
            return write(m_element.LookupParameter(CParamDefs.name(id)), value, null);
        }

        public bool setValue(CSharedParamId id, double value, ForgeTypeId unit)
        {
            return write(m_element.LookupParameter(CParamDefs.name(id)), value, unit);
        }

        public bool setValue<T>(CParamId id, T value)
        {
            return write(m_element.LookupParameter(CParamDefs.name(id)), value, null);
        }

        public static bool tryGetValue<T>(Element element, BuiltInParameter id, ref T value)
        {
            return read(element.get_Parameter(id), ref value, null);
        }

        public static bool tryGetValue<T>(Element element, CSharedParamId id, ref T value)
        {
            return read(element.LookupParameter(CParamDefs.name(id)), ref value, null);
        }

        /// <summary>
        /// Unlike the ref overloads, value is first set to its default, so on false the caller gets
        /// null, zero or false rather than its own value.
        /// </summary>
        public static bool tryGetValue<T>(Element element, CParamId id, out T value)
        {
            value = default(T);
            return read(element.LookupParameter(CParamDefs.name(id)), ref value, null);
        }

        public bool setValue<T>(String name, T value)
        {
            return write(m_element.LookupParameter(name), value, null);
        }

        /// <summary>
        /// Whether the element has a parameter of the name.
        /// </summary>
        public bool paramExists(String name)
        {
            return m_element.LookupParameter(name) != null;
        }

        /// <summary>
        /// The instance holds nothing to release, so this does nothing and a using block only
        /// scopes the wrapper.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Empties the parameter: a text becomes empty, a number zero and an element id none. False
        /// when the element has no such writable parameter.
        /// </summary>
        public bool resetValue(BuiltInParameter id)
        {
            return reset(m_element.get_Parameter(id));
        }

        public bool resetValue(CSharedParamId id)
        {
            return reset(m_element.LookupParameter(CParamDefs.name(id)));
        }

        private static bool reset(Parameter parameter)
        {
            if (parameter == null || parameter.IsReadOnly)
            {
                return false;
            }
            // Each storage type gets its own empty value, because Set accepts only a value that
            // matches the storage type.
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    return parameter.Set("");
                case StorageType.Double:
                    return parameter.Set(0.0);
                case StorageType.Integer:
                    return parameter.Set(0);
                case StorageType.ElementId:
                    return parameter.Set(ElementId.InvalidElementId);
            }
            // Any other storage type, such as None, is left untouched and reported as false.
            return false;
        }

        private static bool read<T>(Parameter parameter, ref T value, ForgeTypeId unit)
        {
            if (parameter == null || !parameter.HasValue)
            {
                return false;
            }
            object read;
            // A text parameter gives AsString, which can be null. A non-text parameter gives its
            // formatted display text from AsValueString.
            if (typeof(T) == typeof(String))
            {
                read = parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
            }
            else if (typeof(T) == typeof(double))
            {
                read = unit == null ? parameter.AsDouble() : UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), unit);
            }
            else if (typeof(T) == typeof(int))
            {
                read = parameter.AsInteger();
            }
            else if (typeof(T) == typeof(bool))
            {
                // Any nonzero integer reads as true, so a stored 2 also reads as true.
                read = parameter.AsInteger() != 0;
            }
            else if (typeof(T) == typeof(ElementId))
            {
                read = parameter.AsElementId();
            }
            else
            {
                // Any other T, such as long or float, reads as not found and leaves value as it
                // was.
                return false;
            }
            // The unboxing cast holds because each branch above stores exactly the type that T
            // names.
            value = (T)read;
            return true;
        }

        private static bool write(Parameter parameter, object value, ForgeTypeId unit)
        {
            if (parameter == null || parameter.IsReadOnly)
            {
                return false;
            }
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    // Formatting is invariant, so 1.5 writes "1.5" whatever the session's culture
                    // is.
                    return parameter.Set(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                case StorageType.Double:
                    double d = Convert.ToDouble(value);
                    // With a unit, the value is converted into internal units first. For example,
                    // 304.8 written in millimetres stores 1.0.
                    return parameter.Set(unit == null ? d : UnitUtils.ConvertToInternalUnits(d, unit));
                case StorageType.Integer:
                    // Convert.ToInt32 rounds a double to the nearest integer and halves to even.
                    // So 2.7 writes 3, 2.5 writes 2, and true writes 1.
                    return parameter.Set(Convert.ToInt32(value));
                case StorageType.ElementId:
                    // Only an ElementId can be written to an element id parameter; any other value
                    // returns false without calling Set.
                    return value is ElementId && parameter.Set((ElementId)value);
            }
            return false;
        }

        private readonly Element m_element;
    }
}
