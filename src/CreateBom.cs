using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix;

/// <summary>
/// Builds the lines of a bill of materials: the elements of the same category, size and column
/// values make a line, whose quantity is their length in metres for ducts, pipes and other
/// segments, else their number.
/// </summary>
public class CreateBom
{
    public CreateBom(List<MrvBOM.CBomProperty> columns)
    {
        m_columns = columns;
    }

    public void add(Element element)
    {
        ElementType type = element.Document.GetElement(element.GetTypeId()) as ElementType;
        List<String> key = new List<String> { element.Category?.Name ?? "", size(element) };
        key.AddRange(m_columns.Select(column => type == null ? "" : new CRevParameterComparer(column).stringParam(type)));
        String text = String.Join("\t", key);
        CreateBomLine line;
        if (!m_lines.TryGetValue(text, out line))
        {
            line = new CreateBomLine(key, element is MEPCurve ? "m" : "pcs");
            m_lines.Add(text, line);
        }
        LocationCurve curve = element.Location as LocationCurve;
        line.quantity += element is MEPCurve && curve != null ? UnitUtils.ConvertFromInternalUnits(curve.Curve.Length, UnitTypeId.Meters) : 1;
    }

    /// <summary>
    /// The title row, then the lines in the order of their texts.
    /// </summary>
    public List<String[]> rows()
    {
        List<String[]> rows = new List<String[]> { new[] { "Category", "Size" }.Concat(m_columns.Select(c => c.title())).Concat(new[] { "Quantity", "Unit" }).ToArray() };
        foreach (CreateBomLine line in m_lines.Values.OrderBy(l => String.Join("\t", l.key), StringComparer.CurrentCulture))
        {
            String quantity = line.unit == "m" ? Math.Round(line.quantity, 2).ToString("0.00", CultureInfo.InvariantCulture) : line.quantity.ToString(CultureInfo.InvariantCulture);
            rows.Add(line.key.Concat(new[] { quantity, line.unit }).ToArray());
        }
        return rows;
    }

    /// <summary>
    /// The size Revit gives the element; for a segment without it, its diameter or width and
    /// height in millimetres.
    /// </summary>
    internal static String size(Element element)
    {
        Parameter calculated = element.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE);
        if (calculated != null && !String.IsNullOrEmpty(calculated.AsString()))
        {
            return calculated.AsString();
        }
        MEPCurve curve = element as MEPCurve;
        if (curve == null)
        {
            return "";
        }
        Func<double, String> mm = feet => Math.Round(UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Millimeters)).ToString(CultureInfo.InvariantCulture);
        return curve.Diameter > 0 ? "Ø" + mm(curve.Diameter) : mm(curve.Width) + "x" + mm(curve.Height);
    }

    private readonly List<MrvBOM.CBomProperty> m_columns;

    private readonly Dictionary<String, CreateBomLine> m_lines = new Dictionary<String, CreateBomLine>();
}
