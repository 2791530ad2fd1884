using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// The texts and numbers of a native settings block: a text lives in a fixed slot of TextLength wide
/// characters, ended by a zero. The block is written as lines "name=value", a number and a text slot
/// named by its enum member; a line of another name is left out, so a block reads what it knows.
/// </summary>
internal static unsafe class CMrvSettingsText
{
    internal const int TextLength = 1024;

    public static String get(char* slot)
    {
        return new String(slot);
    }

    /// <summary>
    /// Copies the text into the slot; a text longer than the slot is cut to fit.
    /// </summary>
    public static void set(char* slot, String text)
    {
        int length = Math.Min((text ?? "").Length, TextLength - 1);
        for (int i = 0; i < length; i++)
        {
            slot[i] = text[i];
        }
        slot[length] = '\0';
    }

    public static String write(Type valueIds, int* values, Type textIds, char* texts)
    {
        StringBuilder lines = new StringBuilder();
        foreach (int id in Enum.GetValues(valueIds))
        {
            lines.Append(Enum.GetName(valueIds, id)).Append('=').Append(values[id].ToString(CultureInfo.InvariantCulture)).Append('\n');
        }
        foreach (int id in Enum.GetValues(textIds))
        {
            // A line break in a text would end its line, so it is kept escaped.
            lines.Append(Enum.GetName(textIds, id)).Append('=').Append(get(texts + id * TextLength).Replace("\\", "\\\\").Replace("\n", "\\n")).Append('\n');
        }
        return lines.ToString();
    }

    public static void read(String content, Type valueIds, int* values, Type textIds, char* texts)
    {
        foreach (String line in (content ?? "").Split('\n'))
        {
            int equals = line.IndexOf('=');
            if (equals < 0)
            {
                continue;
            }
            String name = line.Substring(0, equals).Trim();
            String value = line.Substring(equals + 1).TrimEnd('\r');
            int number;
            if (Enum.IsDefined(valueIds, name) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                values[(int)Enum.Parse(valueIds, name)] = number;
            }
            else if (Enum.IsDefined(textIds, name))
            {
                set(texts + (int)Enum.Parse(textIds, name) * TextLength, unescape(value));
            }
        }
    }

    private static String unescape(String text)
    {
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '\\' && i + 1 < text.Length)
            {
                i++;
                result.Append(text[i] == 'n' ? '\n' : text[i]);
            }
            else
            {
                result.Append(text[i]);
            }
        }
        return result.ToString();
    }
}
