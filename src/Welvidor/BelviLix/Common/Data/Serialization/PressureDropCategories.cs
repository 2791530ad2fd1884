/*
 * Turns category text into a list and back. parse requires the first line to equal the format. It
 * keeps each later line that has three semicolon fields whose first two parse with the invariant
 * culture. toText writes the format line and then one line per category. Writing pressure drops
 * with "R" keeps their exact value when parsed again, and newlines in names become spaces so that
 * each category stays on one line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welvidor.BelviLix.Common.Data.Serialization
{
    /// <summary>
    /// The project's pressure drop categories, kept as text: a first line naming the format, then a
    /// line "discipline;pressure drop in Pa/m;name" for each category. A text of another format
    /// holds no categories.
    /// </summary>
    public class PressureDropCategories
    {
        public class Category
        {
            public int discipline;

            public double pressureDrop;

            public String name;
        }

        public List<Category> categories { get; } = new List<Category>();

        public static PressureDropCategories parse(String text, String format)
        {
            PressureDropCategories result = new PressureDropCategories();
            // Null text counts as empty, and blank lines are dropped, so a trailing "\n" adds no
            // row.
            String[] lines = (text ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0 || lines[0].Trim() != format)
            {
                return result;
            }
            foreach (String line in lines.Skip(1))
            {
                // The limit of 3 keeps any further semicolons in the name, e.g. "2;1.5;A;B" gives
                // the name "A;B".
                String[] parts = line.Split(new[] { ';' }, 3);
                int discipline;
                double pressureDrop;
                if (parts.Length == 3 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out discipline)
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out pressureDrop))
                {
                    // Splitting on '\n' alone leaves '\r' at the end of CRLF lines, so it is
                    // trimmed here.
                    result.categories.Add(new Category { discipline = discipline, pressureDrop = pressureDrop, name = parts[2].TrimEnd('\r') });
                }
            }
            return result;
        }

        public String toText(String format)
        {
            return format + "\n" + String.Join("", categories.Select(c => c.discipline.ToString(CultureInfo.InvariantCulture) + ";"
                + c.pressureDrop.ToString("R", CultureInfo.InvariantCulture) + ";" + c.name.Replace("\n", " ") + "\n"));
        }
    }
}
