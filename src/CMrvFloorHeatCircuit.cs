using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// A floor heat circuit in native memory: its type's code and system type code, pipe spacing and
/// floor thickness in millimetres, and the pipe's path laid over an area, in the view's coordinates
/// in millimetres.
/// </summary>
internal unsafe struct CMrvFloorHeatCircuit
{
    internal fixed char m_code[CMrvSettingsText.TextLength];
    internal fixed char m_systemType[CMrvSettingsText.TextLength];
    internal int m_pipeSpacing_mm;
    internal int m_floorThickness_mm;
    internal CGmPointArray* m_path;

    /// <summary>
    /// A circuit of the type a dataset line defines (see CMrvFHCircuits), not laid yet; free it with
    /// delete.
    /// </summary>
    internal static CMrvFloorHeatCircuit* create(string definition)
    {
        string[] fields = definition.Split('\t');
        CMrvFloorHeatCircuit* circuit = (CMrvFloorHeatCircuit*)Marshal.AllocHGlobal(sizeof(CMrvFloorHeatCircuit));
        CMrvSettingsText.set(circuit->m_code, fields[0]);
        CMrvSettingsText.set(circuit->m_systemType, fields[1]);
        circuit->m_pipeSpacing_mm = int.Parse(fields[2], CultureInfo.InvariantCulture);
        circuit->m_floorThickness_mm = int.Parse(fields[3], CultureInfo.InvariantCulture);
        circuit->m_path = CGmPointArray.create();
        return circuit;
    }

    internal static void delete(CMrvFloorHeatCircuit* circuit)
    {
        CGmPointArray.delete(circuit->m_path);
        Marshal.FreeHGlobal((IntPtr)circuit);
    }

    /// <summary>
    /// Lays the pipe over the area (its outline's points, on the view's plane): an even number of
    /// rows along the view's x axis, no further apart than the pipe spacing and half that from the
    /// area's edges, the first row nearest the manifold. From the supply point the pipe runs to the
    /// first row's end on the manifold's side and turns from row to row, a spacing and a half in from
    /// that side, back to it; the return runs along that side, half a spacing in, to the return point.
    /// A row spans the area from its first crossing of the outline to its last. False when the area
    /// leaves no room for a row.
    /// </summary>
    internal static bool layout(CMrvFloorHeatCircuit* circuit, CGmPointArray* area_mm, CGmPoint* supply_mm, CGmPoint* return_mm)
    {
        List<CGmPoint> outline = Enumerable.Range(0, Module1.GmPointArrayCount(area_mm)).Select(i => { CGmPoint p; Module1.GmPointArrayGetAt(area_mm, &p, i); return p; }).ToList();
        double bottom = outline.Min(p => p.m_y), top = outline.Max(p => p.m_y), height = top - bottom;
        int rows = Math.Max(2, (int)Math.Ceiling(height / circuit->m_pipeSpacing_mm));
        rows += rows % 2;
        double spacing = height / rows;
        bool left = supply_mm->m_x + return_mm->m_x < outline.Min(p => p.m_x) + outline.Max(p => p.m_x);
        bool upward = supply_mm->m_y + return_mm->m_y < bottom + top;
        List<double[]> spans = new List<double[]>();
        for (int k = 0; k < rows; k++)
        {
            double y = upward ? bottom + (k + 0.5) * spacing : top - (k + 0.5) * spacing;
            List<double> crossings = new List<double>();
            for (int i = 0; i < outline.Count; i++)
            {
                CGmPoint a = outline[i], b = outline[(i + 1) % outline.Count];
                if ((a.m_y <= y) != (b.m_y <= y))
                {
                    crossings.Add(a.m_x + (y - a.m_y) * (b.m_x - a.m_x) / (b.m_y - a.m_y));
                }
            }
            // The side of the manifold first: a span's lane, its row's end and its far end.
            double near = left ? crossings.Min() : crossings.Max(), far = left ? crossings.Max() : crossings.Min(), inward = left ? 1 : -1;
            if ((far - near) * inward <= 2 * spacing)
            {
                return false;
            }
            spans.Add(new[] { near + inward * spacing / 2, near + inward * 1.5 * spacing, far - inward * spacing / 2, y });
        }
        Module1.GmPointArrayDestroy(circuit->m_path);
        append(circuit->m_path, supply_mm->m_x, supply_mm->m_y, supply_mm->m_z);
        for (int k = 0; k < rows; k++)
        {
            double[] span = spans[k];
            append(circuit->m_path, span[1 + k % 2], span[3], 0);
            append(circuit->m_path, span[2 - k % 2], span[3], 0);
        }
        for (int k = rows - 1; k >= 0; k--)
        {
            append(circuit->m_path, spans[k][0], spans[k][3], 0);
        }
        append(circuit->m_path, return_mm->m_x, return_mm->m_y, return_mm->m_z);
        return true;
    }

    private static void append(CGmPointArray* path, double x, double y, double z)
    {
        CGmPoint point;
        Module1.GmPointArrayAppend(path, Module1.GmPointInit(&point, x, y, z));
    }
}
