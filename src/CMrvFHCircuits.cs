using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// The floor heat circuit types of the dataset, in FloorHeatCircuits.txt of its folder: a line a
/// type, tab-separated: its code (the installation tool code its pipes get), system type code, pipe
/// spacing and floor thickness in millimetres; a line starting with # is a comment. And what a
/// circuit of a type tells.
/// </summary>
internal static unsafe class CMrvFHCircuits
{
    /// <summary>
    /// The dataset's circuit type lines; none without a dataset or file.
    /// </summary>
    internal static List<string> read(CMrvProject* project)
    {
        string file = project == null ? null : Path.Combine(CMrvProject.folder(project), "FloorHeatCircuits.txt");
        if (file == null || !File.Exists(file))
        {
            return new List<string>();
        }
        int number;
        return File.ReadAllLines(file).Where(l => !l.StartsWith("#")).Select(l => l.TrimEnd('\r'))
            .Where(l => l.Split('\t').Length >= 4 && l.Split('\t').Skip(2).Take(2).All(n => int.TryParse(n, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number > 0)).ToList();
    }

    internal static string code(CMrvFloorHeatCircuit* circuit)
    {
        return CMrvSettingsText.get(circuit->m_code);
    }

    internal static string systemType(CMrvFloorHeatCircuit* circuit)
    {
        return CMrvSettingsText.get(circuit->m_systemType);
    }

    internal static int floorThickness_mm(CMrvFloorHeatCircuit* circuit)
    {
        return circuit->m_floorThickness_mm;
    }
}
