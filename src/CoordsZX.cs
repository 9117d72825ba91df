/*
 * A grid cell or a step between cells, as z (row) and x (column). It is a class, so the path search
 * can change list items in place through Set.
 */
[System.Serializable]
public class CoordsZX
{
    public int z;
    public int x;

    public CoordsZX() { }

    public CoordsZX(int _z, int _x)
    {
        z = _z;
        x = _x;
    }

    public CoordsZX(CoordsZX copy)
    {
        z = copy.z;
        x = copy.x;
    }

    public void Set(CoordsZX other)
    {
        z = other.z;
        x = other.x;
    }

    public void Set(int _z, int _x)
    {
        z = _z;
        x = _x;
    }

    public bool IsEqual(CoordsZX other)
    {
        return z == other.z && x == other.x;
    }

    public bool IsEqual(int _z, int _x)
    {
        return z == _z && x == _x;
    }

    public static CoordsZX operator +(CoordsZX a, CoordsZX b)
    {
        return new CoordsZX(a.z + b.z, a.x + b.x);
    }

    public static CoordsZX operator -(CoordsZX a, CoordsZX b)
    {
        return new CoordsZX(a.z - b.z, a.x - b.x);
    }

    /// <summary>
    /// The unit four-way step along the larger part of this difference: (3, -1) gives (1, 0), and a
    /// step such as (0, -1) gives itself.
    /// </summary>
    public CoordsZX ToCrossVector()
    {
        if (System.Math.Abs(z) >= System.Math.Abs(x))
        {
            return new CoordsZX(System.Math.Sign(z), 0);
        }
        return new CoordsZX(0, System.Math.Sign(x));
    }
}
