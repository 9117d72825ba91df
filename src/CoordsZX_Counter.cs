/*
 * A counter kept for one grid cell, as used by CoordsZX_Counter_Extension.
 */
[System.Serializable]
public class CoordsZX_Counter
{
    public CoordsZX coords;
    public int counter;

    public CoordsZX_Counter(CoordsZX _coords, int _counter)
    {
        coords = _coords;
        counter = _counter;
    }
}
