/*
 * Extension methods that treat a List of CoordsZX_Counter as a sparse per-cell counter map. A cell
 * with no entry reads as 0. Adding to a cell either bumps its existing entry or appends a new one.
 * Lookups are linear scans that stop at the first entry whose coords match through IsEqual, and
 * AddCounter updates before it appends, so each cell keeps at most one entry.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CoordsZX_Counter_Extension
{
    public static bool ContainsCoords(this List<CoordsZX_Counter> list, CoordsZX coords)
    {
        foreach (CoordsZX_Counter cell in list)
        {
            if (cell.coords.IsEqual(coords))
            {
                return true;
            }
        }

        return false;
    }

    public static int GetValue(this List<CoordsZX_Counter> list, CoordsZX coords)
    {
        foreach (CoordsZX_Counter cell in list)
        {
            if (cell.coords.IsEqual(coords))
            {
                return cell.counter;
            }
        }

        // A cell with no entry reads as zero, so callers can't tell it apart from a cell whose
        // counter was stored as 0.
        return 0;
    }

    public static int GetValue(this List<CoordsZX_Counter> list, int z, int x)
    {
        foreach (CoordsZX_Counter cell in list)
        {
            if (cell.coords.IsEqual(z, x))
            {
                return cell.counter;
            }
        }

        return 0;
    }

    public static bool AddCounter(this List<CoordsZX_Counter> list, CoordsZX coords, int addValue, int cellsZ, int cellsX)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].coords.IsEqual(coords))
            {
                list[i].counter += addValue;
                return true;
            }
        }

        // Bounds are checked only before appending, and an existing entry is updated wherever it
        // lies. With cellsZ 4 and cellsX 5, (z 3, x 4) is appended, but (z 4, x 0) returns false
        // and leaves the list unchanged.
        if (coords.x >= 0 && coords.x < cellsX && coords.z >= 0 && coords.z < cellsZ)
        {
            list.Add(new CoordsZX_Counter(coords, addValue));
            return true;
        }

        return false;
    }
    /// <summary>
    /// Works like the CoordsZX overload but takes z and x separately, and builds a CoordsZX only
    /// when it appends a new entry.
    /// </summary>
    public static bool AddCounter(this List<CoordsZX_Counter> list, int z, int x, int addValue, int cellsZ, int cellsX)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].coords.IsEqual(z, x))
            {
                list[i].counter += addValue;
                return true;
            }
        }

        if (x >= 0 && x < cellsX && z >= 0 && z < cellsZ)
        {
            list.Add(new CoordsZX_Counter(new CoordsZX(z, x), addValue));
            return true;
        }

        return false;
    }

}
