using System;
using MrvProperty;

namespace MrvBOM
{
    /// <summary>
    /// A column of a bill of materials, or a legend's sort key: the property it shows and its title.
    /// </summary>
    public class CBomProperty
    {
        public CBomProperty(CProperty property, String title)
        {
            m_property = property;
            m_title = title;
        }

        /// <summary>
        /// The column a line of a dataset's settings file names: the property (a Revit property's
        /// name or a shared parameter's GUID), then, after a tab, its title, which defaults to the
        /// property's text. Null when the line names no property.
        /// </summary>
        public static CBomProperty parse(String line)
        {
            String[] parts = line.Split('\t');
            CProperty property = CProperty.parse(parts[0].Trim());
            if (property == null)
            {
                return null;
            }
            return new CBomProperty(property, parts.Length > 1 && parts[1].Trim().Length > 0 ? parts[1].Trim() : parts[0].Trim());
        }

        public CProperty property()
        {
            return m_property;
        }

        public String title()
        {
            return m_title;
        }

        private readonly CProperty m_property;

        private readonly String m_title;
    }
}
