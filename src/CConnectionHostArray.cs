using System;
using System.Runtime.InteropServices;

/// <summary>
/// The hosts a connection tool hands the route wizard, in native memory.
/// </summary>
public unsafe struct CConnectionHostArray
{
    public CObjArray CObjArray;
    public CConnectionHost* items;

    /// <summary>
    /// An array of room for the number of hosts.
    /// </summary>
    public static CConnectionHostArray* create(int capacity)
    {
        CConnectionHostArray* array = (CConnectionHostArray*)Marshal.AllocHGlobal(sizeof(CConnectionHostArray));
        array->CObjArray.numberOfItems = 0;
        array->items = (CConnectionHost*)Marshal.AllocHGlobal(Math.Max(1, capacity) * sizeof(CConnectionHost));
        for (int i = 0; i < capacity; i++)
        {
            array->items[i] = default(CConnectionHost);
        }
        return array;
    }

    public static void delete(CConnectionHostArray* array)
    {
        Marshal.FreeHGlobal((IntPtr)array->items);
        Marshal.FreeHGlobal((IntPtr)array);
    }

    public CConnectionHost* itemAs(int index)
    {
        return items + index;
    }
}
