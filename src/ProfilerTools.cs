/*
 * Static helpers that keep named size records and compare them so that larger sizes sort first,
 * for use as a list sort comparison.
 */
using UnityEngine;
using System.Collections.Generic;


public static class ProfilerTools
{
    public class ProfilerRecord
    {
        public string Name;
        public int Size;
    }

    static List<ProfilerRecord> m_Records = new List<ProfilerRecord>();
    public static void TextureInfo()
    {
    }

    static int SortByByte(ProfilerRecord pDataX, ProfilerRecord pDataY)
    {
        return CompareValue_DESC(pDataX.Size, pDataY.Size);
    }
    /// <summary>
    /// Orders larger values first, but -1 sorts ahead of every other value: (-1, 5) gives -1, and
    /// (3, 5) gives 1, so 5 goes before 3.
    /// </summary>
    static int CompareValue_DESC(int x, int y)
    {
        if (x == -1)
        {
            if (y == -1)
                return 0;
            else
                return -1;
        }
        else
        {
            if (y == -1)
                return 1;

            if (x < y)
                return 1;
            else if (x > y)
                return -1;

            return 0;
        }
    }


}
