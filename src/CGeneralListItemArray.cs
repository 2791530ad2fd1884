using System;
using System.Collections.Generic;

/// <summary>
/// A list of general items as native code holds it: an id and a text an item.
/// </summary>
public class CGeneralListItemArray
{
    public void add(long id, String text)
    {
        m_ids.Add(id);
        m_texts.Add(text);
    }

    public int count()
    {
        return m_ids.Count;
    }

    public long id(int index)
    {
        return m_ids[index];
    }

    public String text(int index)
    {
        return m_texts[index];
    }

    /// <summary>
    /// Frees the list's items.
    /// </summary>
    public static void delete(CGeneralListItemArray array)
    {
        array.m_ids.Clear();
        array.m_texts.Clear();
    }

    private readonly List<long> m_ids = new List<long>();

    private readonly List<String> m_texts = new List<String>();
}
