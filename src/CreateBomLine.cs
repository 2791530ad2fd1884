using System;
using System.Collections.Generic;

/// <summary>
/// A line of a bill of materials: its texts, quantity and unit.
/// </summary>
public class CreateBomLine
{
    public CreateBomLine(List<String> key, String unit)
    {
        this.key = key;
        this.unit = unit;
    }

    public List<String> key { get; }

    public String unit { get; }

    public double quantity { get; set; }
}
