/*
 * Builds a grid of cells over a set of tile objects, then finds walkable routes across that grid
 * between two world positions. Awake measures the tiles from the corner tile and stores one tile
 * object (or null) per cell. SearchPath first tries a one-bend route checked with physics
 * raycasts. Failing that, it snaps both ends to walkable cells, walks a straight line of cells and
 * goes around each blockage with right-hand and left-hand wall followers. It then returns the cell
 * centres. The path-building state lives in static fields, so every instance shares it and each
 * SearchPath call resets it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Matrix : MonoBehaviour
{
    [SerializeField]
    private GameObject cornerTile;
    [SerializeField]
    private float cellSize = 1f;
    [SerializeField]
    private LayerMask wallLayers;
    [SerializeField]
    private LayerMask walkableLayers;
    [SerializeField]
    private List<GameObject> tiles = new List<GameObject>();

    /// <summary>
    /// Indexed [z][x], cellsZ rows of cellsX cells; a null entry or an inactive object makes the
    /// cell unwalkable.
    /// </summary>
    public GameObject[][] matrix;
    private int cellsX;
    private int cellsZ;
    /// <summary>
    /// Lower-left edge of the grid: the corner tile's centre moved back half a cell on x and z.
    /// </summary>
    private Vector3 corner;


    /// <summary>
    /// Static working state for one search; a nested or concurrent search on any instance would
    /// overwrite it.
    /// </summary>
    private static List<CoordsZX_Counter> recPreDetectMatrix = new List<CoordsZX_Counter>();
    private static List<CoordsZX> recPathCoords = new List<CoordsZX>();
    private static List<CoordsZX> recPrePath = new List<CoordsZX>();
    private static List<CoordsZX> recSubPath = new List<CoordsZX>(); 
    private static CoordsZX recCurrentCoords = new CoordsZX();
    private static CoordsZX recStartCoords = new CoordsZX();
    private static CoordsZX recFinishCoords = new CoordsZX();
    private static CoordsZX recRightV = new CoordsZX();
    private static CoordsZX recLeftV = new CoordsZX();
    /// <summary>
    /// Has no initializer and is first given an object in SearchPathAroundObstacles, before either
    /// wall follower calls Set on it.
    /// </summary>
    private static CoordsZX recCrossVector;
    private static int rec_iteration = 0;
    /// <summary>
    /// Caps each wall-follower run: calls 1 to 35 turn or move, and the 36th clears the sub-path as
    /// a failure.
    /// </summary>
    private static int REC_LIMIT = 36;

    private void Awake()
    {
        var maxOffsetX = 0.0f;
        var maxOffsetZ = 0.0f;
        // Example: cellSize 1 and corner tile at (0, 0, 0) give corner (-0.5, 0, -0.5).
        corner = new Vector3(cornerTile.transform.position.x - cellSize * 0.5f, 0, cornerTile.transform.position.z - cellSize * 0.5f);
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i] == cornerTile)
            {
                continue;
            }
            float temp = tiles[i].transform.position.x - corner.x;
            if (temp > maxOffsetX)
            {
                maxOffsetX = temp;
            }
            temp = tiles[i].transform.position.z - corner.z;
            if (temp > maxOffsetZ)
            {
                maxOffsetZ = temp;
            }
        }
        // Cell count from the farthest tile centre: that tile at x = 4 gives offset 4.5, and (4.5
        // + 0.5) / 1 = 5 columns, 0 to 4. With only the corner tile, ceil(0.5) keeps one cell.
        cellsX = Mathf.CeilToInt((maxOffsetX + cellSize * 0.5f) / cellSize);
        cellsZ = Mathf.CeilToInt((maxOffsetZ + cellSize * 0.5f) / cellSize);
        matrix = new GameObject[cellsZ][];
        for (int y = 0; y < cellsZ; y++)
        {
            matrix[y] = new GameObject[cellsX];
            for (int x = 0; x < cellsX; x++)
            {
                // Each cell takes whatever the tiles' GameObjectInRect gives for the square from
                // its lower-left to its upper-right edge.
                Vector3 center = cornerTile.transform.position + Vector3.right * cellSize * x + Vector3.forward * cellSize * y;
                matrix[y][x] = tiles.GameObjectInRect(
                    center + Vector3.left * cellSize * 0.5f + Vector3.back * cellSize * 0.5f,
                    center + Vector3.right * cellSize * 0.5f + Vector3.forward * cellSize * 0.5f);
            }
        }
    }

    private void OnDrawGizmos()
    {
        // cellsX and cellsZ stay 0 until Awake runs, so in the editor before play nothing is drawn
        // and the unset matrix is never indexed.
        for (int x, y = 0; y < cellsZ; y++)
        {
            for (x = 0; x < cellsX; x++)
            {
                var obj = matrix[y][x];
                // Colours by activeSelf, while CellWalkable reads activeInHierarchy.
                Gizmos.color = obj != null && obj.activeSelf ? Color.green : Color.red;
                Gizmos.DrawCube(GetPoint(y, x), Vector3.one * 0.1f);
            }
        }
    }

    /// <summary>
    /// Returns world points at cell centres, or an empty list when both the one-bend attempt and
    /// the obstacle search produce nothing. searchShortest makes every blockage try both wall
    /// followers and keep the one with fewer cells.
    /// </summary>
    public List<Vector3> SearchPath(Vector3 start, Vector3 finish, bool searchShortest)
    {
        recPathCoords.Clear();
        recPrePath.Clear();
        recSubPath.Clear();
        recPreDetectMatrix.Clear();
        var path = SimplePath(start, finish);
        if (path != null)
        {
            return path;
        }
        path = new List<Vector3>();
        // Clamps each end into the grid and snaps it to the nearest walkable cell, so the search
        // starts and ends on walkable cells when one lies within reach.
        var startCoord = NearestWalkableCoordinates(start, finish);
        var finishCoord = NearestWalkableCoordinates(finish, start);
        SearchPathAroundObstacles(startCoord.z, startCoord.x, finishCoord.z, finishCoord.x, searchShortest);
        if (recPathCoords.Count > 0)
        {
            // Loops left by the wall followers are cut out before the cells become points.
            PathPostProcess_RemoveLoop();
            for (int i = 0; i < recPathCoords.Count; i++)
            {
                path.Add(GetPoint(recPathCoords[i]));
            }
        }
        return path;
    }

    /// <summary>
    /// Tries a route with one right-angle bend. It returns the cell points when some bend works,
    /// null when no bend is clear or a cell on it is blocked, and possibly an empty list when all
    /// three ends snap to one cell.
    /// </summary>
    List<Vector3> SimplePath(Vector3 start, Vector3 finish)
    {
        List<Vector3> path = new List<Vector3>();
        int i;
        Vector3 cornerPoint = Vector3.zero;
        // First bend: move along z to the finish's z, then along x. The second bend below moves
        // along x first.
        var t = new Vector3(start.x, start.y, finish.z);
        if (!Physics.Raycast(start, t - start, (t - start).magnitude, wallLayers))
        {
            if (!Physics.Raycast(t, finish - t, (finish - t).magnitude, wallLayers))
            {
                cornerPoint = t;
            }
        }
        // cornerPoint still at Vector3.zero is the "no clear bend" marker from the raycasts above.
        if (cornerPoint == Vector3.zero)
        {
            t = new Vector3(finish.x, start.y, start.z);
            if (!Physics.Raycast(start, t - start, (t - start).magnitude, wallLayers))
            {
                if (!Physics.Raycast(t, finish - t, (finish - t).magnitude, wallLayers))
                {
                    cornerPoint = t;
                }
            }
        }
        if (cornerPoint != Vector3.zero)
        {
            // Snaps start, bend and finish to cells; the bend cell must itself be walkable, or the
            // whole route is refused.
            var coordS = NearestWalkableCoordinates(start, cornerPoint);
            var coordM = NearestWalkableCoordinates(cornerPoint, finish);
            var coordF = NearestWalkableCoordinates(finish, cornerPoint);
            if (!CellWalkable(coordM))
            {
                return null;
            }
            // Null when start and bend share a cell; the else branch then builds only the second
            // leg.
            var coordsP = DirectPathCoords(coordS.z, coordS.x, coordM.z, coordM.x);
            if (coordsP != null)
            {
                for (i = 0; i < coordsP.Count; i++)
                {
                    if (!CellWalkable(coordsP[i]))
                    {
                        return null;
                    }
                    path.Add(GetPoint(coordsP[i]));
                }
                coordsP = DirectPathCoords(coordM.z, coordM.x, coordF.z, coordF.x);
                if (coordsP != null)
                {
                    // Starts at 1 because the second leg's first cell is the bend cell, already
                    // added as the last cell of the first leg.
                    for (i = 1; i < coordsP.Count; i++)
                    {
                        if (!CellWalkable(coordsP[i]))
                        {
                            return null;
                        }
                        path.Add(GetPoint(coordsP[i]));
                    }
                }
            }
            else
            {
                coordsP = DirectPathCoords(coordM.z, coordM.x, coordF.z, coordF.x);
                if (coordsP != null)
                {
                    for (i = 0; i < coordsP.Count; i++)
                    {
                        if (!CellWalkable(coordsP[i]))
                        {
                            return null;
                        }
                        path.Add(GetPoint(coordsP[i]));
                    }
                }
            }
            return path;
        }
        return null;
    }

    /// <summary>
    /// Cells are half-open upward: with cellSize 1 and corner.z -0.5, z 0.2 gives ceil(0.7) - 1 = 0
    /// and z 0.5 gives ceil(1) - 1 = 0. A point exactly on the lower edge gives -1, outside the
    /// grid.
    /// </summary>
    CoordsZX GetCoords(Vector3 pos)
    {
        return new CoordsZX()
        {
            z = Mathf.CeilToInt((pos.z - corner.z) / cellSize) - 1,
            x = Mathf.CeilToInt((pos.x - corner.x) / cellSize) - 1
        };
    }
    /// <summary>
    /// Centre of a cell at the corner tile's height; the reverse of GetCoords for points inside a
    /// cell.
    /// </summary>
    Vector3 GetPoint(CoordsZX coords)
    {
        return new Vector3()
        {
            z = corner.z + (coords.z + 0.5f) * cellSize,
            x = corner.x + (coords.x + 0.5f) * cellSize,
            y = cornerTile.transform.position.y
        };
    }
    Vector3 GetPoint(int z, int x)
    {
        return new Vector3()
        {
            z = corner.z + (z + 0.5f) * cellSize,
            x = corner.x + (x + 0.5f) * cellSize,
            y = cornerTile.transform.position.y
        };
    }

    /// <summary>
    /// Out-of-range coordinates, such as the (-1, -1) from NearestWalkableCoordinates, count as
    /// unwalkable rather than throwing.
    /// </summary>
    bool CellWalkable(CoordsZX coords)
    {
        if (coords.x < 0 || coords.x >= cellsX || coords.z < 0 || coords.z >= cellsZ)
        {
            return false;
        }
        return matrix[coords.z][coords.x] != null && matrix[coords.z][coords.x].activeInHierarchy;
    }
    bool CellWalkable(int z, int x)
    {
        if (x < 0 || x >= cellsX || z < 0 || z >= cellsZ)
        {
            return false;
        }
        return matrix[z][x] != null && matrix[z][x].activeInHierarchy;
    }

    CoordsZX NearestWalkableCoordinates(Vector3 point, Vector3 pointTarget)
    {
        int i;
        int startX, maxX, startZ, maxZ;
        // Clamping keeps far-off points on the grid's border cells. Clamping to the lower edge
        // still yields -1 from GetCoords, which the ring search below handles.
        point.x = Mathf.Clamp(point.x, corner.x, corner.x + cellSize * cellsX);
        point.z = Mathf.Clamp(point.z, corner.z, corner.z + cellSize * cellsZ);
        CoordsZX coords = GetCoords(point);
        if (CellWalkable(coords.z, coords.x))
        {
            return coords;
        }
        // Searches square rings of radius 1 to 19 around the cell. Ring bounds are cut at the grid
        // edge, so an edge row or column is checked in place of the ring cells that fall outside.
        int dist = 20;
        for (int radius = 1; radius < dist; radius++)
        {
            if (coords.x - radius < 0)
            {
                startX = 0;
            }
            else
            {
                startX = coords.x - radius;
            }
            if (coords.x + radius >= cellsX)
            {
                maxX = cellsX - 1;
            }
            else
            {
                maxX = coords.x + radius;
            }
            if (coords.z - radius < 0)
            {
                startZ = 0;
            }
            else
            {
                startZ = coords.z - radius;
            }
            if (coords.z + radius >= cellsZ)
            {
                maxZ = cellsZ - 1;
            }
            else
            {
                maxZ = coords.z + radius;
            }
            // Order inside a ring: columns from left to right, trying the bottom row then the top
            // row for each. Left then right columns come next, bottom to top. The first walkable
            // cell wins.
            for (i = startX; i <= maxX; i++)
            {
                if (CellWalkable(startZ, i))
                {
                    return new CoordsZX(startZ, i);
                }
                if (CellWalkable(maxZ, i))
                {
                    return new CoordsZX(maxZ, i);
                }
            }
            for (i = startZ; i <= maxZ; i++)
            {
                if (CellWalkable(i, startX))
                {
                    return new CoordsZX(i, startX);
                }
                if (CellWalkable(i, maxX))
                {
                    return new CoordsZX(i, maxX);
                }
            }
        }
        // Nothing walkable within 19 rings; callers get coordinates outside the grid.
        return new CoordsZX(-1, -1);
    }


    /// <summary>
    /// Shortens detours. For two path entries in the same column or row, it checks that every cell
    /// strictly between them is walkable and not already on the path. If so, the entries after the
    /// first become that straight run and the rest of the detour is removed.
    /// </summary>
    void PathPostProcess_DetourRemoving()
    {
        recPreDetectMatrix.Clear();
        int i, j, k;
        bool exec = true;
        //подготовка текущего пути 
        for (i = 0; i < recPathCoords.Count; i++)
        {
            // recPreDetectMatrix holds, per cell, how many path entries sit on it; a count above 0
            // keeps a shortcut from crossing the path.
            recPreDetectMatrix.AddCounter(recPathCoords[i], 1, cellsZ, cellsX);
        }
        int range;
        int counter = 55;
        // Each applied shortcut restarts the scan from the first entry. The loop ends after a full
        // scan that changes nothing, or after 55 passes.
        while (exec && counter > 0)
        {
            counter--;
            exec = false;
            for (i = 0; i < recPathCoords.Count; i++)
            {
                exec = false;
                for (j = recPathCoords.Count - 1; j >= i + 1; j--)
                {
                    exec = false;
                    // Example, same column x 0: entry i at z 2 and entry j at z 5 with z 3 and 4
                    // free give range 2. Entries i+1 and i+2 become (z 3) and (z 4), and entries
                    // from j-1 down to i+3 are removed.
                    if (recPathCoords[i].x == recPathCoords[j].x)
                    {
                        if (recPathCoords[i].z < recPathCoords[j].z)
                        {
                            exec = true;
                            range = 0;
                            for (k = recPathCoords[i].z + 1; k < recPathCoords[j].z; k++)
                            {
                                if (recPreDetectMatrix.GetValue(k, recPathCoords[i].x) > 0 || !CellWalkable(k, recPathCoords[i].x))
                                {
                                    exec = false;
                                    break;
                                }
                                range++;
                            }
                            // Neighbouring or equal entries have no cells between them, so there
                            // is nothing to shorten.
                            if (range == 0) { exec = false; }
                            if (exec)
                            {
                                int min = recPathCoords[i].z + 1;
                                // Overwrites entries in place. For a path of single steps, j - i
                                // is at least range + 1, so these slots all lie before j.
                                for (k = i + 1; k < i + 1 + range; k++)
                                {
                                    recPathCoords[k].x = recPathCoords[i].x;
                                    recPathCoords[k].z = min++;
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], 1, cellsZ, cellsX);
                                }
                                // Removes from the top down so that lower indices stay valid; each
                                // removed entry's cell count drops by one.
                                for (k = j - 1; k > i + range; k--)
                                {
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], -1, cellsZ, cellsX);
                                    recPathCoords.RemoveAt(k);
                                }
                            }
                        }
                        else
                        {
                            exec = true;
                            range = 0;
                            for (k = recPathCoords[j].z + 1; k < recPathCoords[i].z; k++)
                            {
                                if (recPreDetectMatrix.GetValue(k, recPathCoords[i].x) > 0 || !CellWalkable(k, recPathCoords[i].x))
                                {
                                    exec = false;
                                    break;
                                }
                                range++;
                            }
                            if (range == 0) { exec = false; }
                            if (exec)
                            {
                                int max = recPathCoords[i].z - 1;
                                for (k = i + 1; k < i + 1 + range; k++)
                                {
                                    recPathCoords[k].x = recPathCoords[i].x;
                                    recPathCoords[k].z = max--;
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], 1, cellsZ, cellsX);
                                }
                                for (k = j - 1; k > i + range; k--)
                                {
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], -1, cellsZ, cellsX);
                                    recPathCoords.RemoveAt(k);
                                }
                            }
                        }
                    }
                    if (exec) { break; }
                    // Runs only when no column shortcut was applied for this pair; the same steps
                    // are used along a row.
                    if (recPathCoords[i].z == recPathCoords[j].z)
                    {
                        if (recPathCoords[i].x < recPathCoords[j].x)
                        {
                            exec = true;
                            range = 0;
                            for (k = recPathCoords[i].x + 1; k < recPathCoords[j].x; k++)
                            {
                                if (recPreDetectMatrix.GetValue(recPathCoords[i].z, k) > 0 || !CellWalkable(recPathCoords[i].z, k))
                                {
                                    exec = false;
                                    break;
                                }
                                range++;
                            }
                            if (range == 0) { exec = false; }
                            if (exec)
                            {
                                int min = recPathCoords[i].x + 1;
                                for (k = i + 1; k < i + 1 + range; k++)
                                {
                                    recPathCoords[k].x = min++;
                                    recPathCoords[k].z = recPathCoords[i].z;
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], 1, cellsZ, cellsX);
                                }
                                for (k = j - 1; k > i + range; k--)
                                {
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], -1, cellsZ, cellsX);
                                    recPathCoords.RemoveAt(k);
                                }
                            }
                        }
                        else
                        {
                            exec = true;
                            range = 0;
                            for (k = recPathCoords[j].x + 1; k < recPathCoords[i].x; k++)
                            {
                                if (recPreDetectMatrix.GetValue(recPathCoords[i].z, k) > 0 || !CellWalkable(recPathCoords[i].z, k))
                                {
                                    exec = false;
                                    break;
                                }
                                range++;
                            }
                            if (range == 0) { exec = false; }
                            if (exec)
                            {
                                int max = recPathCoords[i].x - 1;
                                for (k = i + 1; k < i + 1 + range; k++)
                                {
                                    recPathCoords[k].x = max--;
                                    recPathCoords[k].z = recPathCoords[i].z;
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], 1, cellsZ, cellsX);
                                }
                                for (k = j - 1; k > i + range; k--)
                                {
                                    recPreDetectMatrix.AddCounter(recPathCoords[k], -1, cellsZ, cellsX);
                                    recPathCoords.RemoveAt(k);
                                }
                            }
                        }
                    }
                    if (exec) { break; }
                }
                if (exec)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the middle entry wherever entries i and i+2 are diagonal neighbours, turning two
    /// orthogonal steps into one diagonal step.
    /// </summary>
    void PathPostProcess_StairsRemoving()
    {
        recPreDetectMatrix.Clear();
        int i;
        for (i = 0; i < recPathCoords.Count; i++)
        {
            recPreDetectMatrix.AddCounter(recPathCoords[i], 1, cellsZ, cellsX);
        }
        for (i = recPathCoords.Count - 3; i >= 0; i--)
        {
            // The four offsets of plus or minus 1 on both axes cover every diagonal neighbour,
            // whichever component the + operator adds first.
            if ((recPathCoords[i + 2] + new CoordsZX(1, 1)).IsEqual(recPathCoords[i]))
            {
                recPathCoords.RemoveAt(i + 1);
                // After a removal, i moves down one more, so the next test starts two entries back
                // and does not reuse the shortened pair.
                i--;
            }
            else if ((recPathCoords[i + 2] + new CoordsZX(-1, 1)).IsEqual(recPathCoords[i]))
            {
                recPathCoords.RemoveAt(i + 1);
                i--;
            }
            else if ((recPathCoords[i + 2] + new CoordsZX(1, -1)).IsEqual(recPathCoords[i]))
            {
                recPathCoords.RemoveAt(i + 1);
                i--;
            }
            else if ((recPathCoords[i + 2] + new CoordsZX(-1, -1)).IsEqual(recPathCoords[i]))
            {
                recPathCoords.RemoveAt(i + 1);
                i--;
            }
        }
    }

    /// <summary>
    /// Drops middle entries whose neighbours make them redundant. Decisions are taken on the
    /// unchanged list, so a straight run keeps only its two ends.
    /// </summary>
    void PathPostProcess_ReducePoints()
    {
        int i;
        List<int> toDel = new List<int>();
        if (recPathCoords.Count <= 2)
        {
            return;
        }
        for (i = recPathCoords.Count - 2; i >= 1; i--)
        {
            // Same column or same row for all three: the middle entry lies on a straight line, or
            // it is the turn of an out-and-back step.
            if (recPathCoords[i].x == recPathCoords[i - 1].x && recPathCoords[i].x == recPathCoords[i + 1].x)
            {
                toDel.Add(i);
            }
            else if (recPathCoords[i].z == recPathCoords[i - 1].z && recPathCoords[i].z == recPathCoords[i + 1].z)
            {
                toDel.Add(i);
            }
            else if (recPathCoords[i].x + 1 == recPathCoords[i - 1].x && recPathCoords[i].z + 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x + 1 == recPathCoords[i + 1].x && recPathCoords[i].z + 1 == recPathCoords[i + 1].z)
            {
                // This case and the next three: both neighbours sit at the same diagonal offset,
                // so the path steps out to the middle entry and back.
                toDel.Add(i);
            }
            else if (recPathCoords[i].x - 1 == recPathCoords[i - 1].x && recPathCoords[i].z - 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x - 1 == recPathCoords[i + 1].x && recPathCoords[i].z - 1 == recPathCoords[i + 1].z)
            {
                toDel.Add(i);
            }
            else if (recPathCoords[i].x - 1 == recPathCoords[i - 1].x && recPathCoords[i].z + 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x - 1 == recPathCoords[i + 1].x && recPathCoords[i].z + 1 == recPathCoords[i + 1].z)
            {
                toDel.Add(i);
            }
            else if (recPathCoords[i].x + 1 == recPathCoords[i - 1].x && recPathCoords[i].z - 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x + 1 == recPathCoords[i + 1].x && recPathCoords[i].z - 1 == recPathCoords[i + 1].z)
            {
                toDel.Add(i);
            }
            else if (recPathCoords[i].x + 1 == recPathCoords[i - 1].x && recPathCoords[i].z + 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x - 1 == recPathCoords[i + 1].x && recPathCoords[i].z - 1 == recPathCoords[i + 1].z)
            {
                // This case and the next three: the neighbours sit at opposite diagonal offsets,
                // so the three lie on one diagonal.
                toDel.Add(i);
            }
            else if (recPathCoords[i].x - 1 == recPathCoords[i - 1].x && recPathCoords[i].z - 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x + 1 == recPathCoords[i + 1].x && recPathCoords[i].z + 1 == recPathCoords[i + 1].z)
            {
                toDel.Add(i);
            }
            else if (recPathCoords[i].x - 1 == recPathCoords[i - 1].x && recPathCoords[i].z + 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x + 1 == recPathCoords[i + 1].x && recPathCoords[i].z - 1 == recPathCoords[i + 1].z)
            {
                toDel.Add(i);
            }
            else if (recPathCoords[i].x + 1 == recPathCoords[i - 1].x && recPathCoords[i].z - 1 == recPathCoords[i - 1].z &&
                recPathCoords[i].x - 1 == recPathCoords[i + 1].x && recPathCoords[i].z + 1 == recPathCoords[i + 1].z)
            {
                toDel.Add(i);
            }
        }
        // toDel was filled with falling indices, so removing in that order never shifts an index
        // still waiting to be removed.
        for (i = 0; i < toDel.Count; i++)
        {
            recPathCoords.RemoveAt(toDel[i]);
        }
    }

    /// <summary>
    /// Walks a line of cells from the first cell towards the second. It returns true at the first
    /// cell that is unwalkable or has a wall ray hit, and false for the same cell or a clear line.
    /// </summary>
    public bool RaycastObstacles(int z1, int x1, int z2, int x2)
    {
        int _z = z2 - z1;
        int _x = x2 - x1;
        float a = Mathf.Abs(_z);
        float b = Mathf.Abs(_x);
        float z, x;
        if (a == 0 && b == 0)
        {
            return false;
        }
        // Steps one unit along the longer axis and a fraction along the other, truncating to
        // cells. Example (z 0, x 0) to (z 2, x 4): it tests (0,0), (1,1), (1,2) and (2,3), then
        // stops when x reaches 4.
        if (a >= b)
        {
            x = x1;
            b = _x / a;
            z = z1;
            a = _z / a;
            while ((int)z != z2)
            {
                x += b;
                // The ray starts at the tested cell's centre and points away from the previous
                // cell on the line. At 1.1 cells long, it reaches just past the next centre.
                if (!CellWalkable((int)z, (int)x) || Physics.Raycast(GetPoint((int)z, (int)x), GetPoint((int)z, (int)x) - GetPoint((int)z, (int)(x - b)), cellSize * 1.1f, wallLayers))
                {
                    return true;
                }
                z += a;
            }
        }
        else
        {
            z = z1;
            a = _z / b;
            x = x1;
            b = _x / b;
            while ((int)x != x2)
            {
                z += a;
                if (!CellWalkable((int)z, (int)x) || Physics.Raycast(GetPoint((int)z, (int)x), GetPoint((int)z, (int)x) - GetPoint((int)(z - a), (int)x), cellSize * 1.1f, wallLayers))
                {
                    return true;
                }
                x += b;
            }
        }
        return false;
    }

    /// <summary>
    /// For each entry, finds its last repeat and removes everything from the entry up to just
    /// before that repeat. Example: A, B, C, B, D becomes A, B, D.
    /// </summary>
    void PathPostProcess_RemoveLoop()
    {
        int i, j;
        int startPos = 0, len = 0;
        for (i = 0; i < recPathCoords.Count; i++)
        {
            for (j = recPathCoords.Count - 1; j > i; j--)
            {
                if (recPathCoords[i].IsEqual(recPathCoords[j]))
                {
                    startPos = i;
                    len = j - i;
                    break;
                }
            }
            while (len > 0)
            {
                recPathCoords.RemoveAt(startPos);
                len--;
            }
        }
    }



    /// <summary>
    /// Returns the cells of a straight line, start and end included, with each pair of cells
    /// sharing an edge, or null when both ends are the same cell.
    /// </summary>
    List<CoordsZX> DirectPathCoords(int z1, int x1, int z2, int x2)
    {
        int _z = z2 - z1;
        int _x = x2 - x1;
        float a = Mathf.Abs(_z);
        float b = Mathf.Abs(_x);
        float z, x;
        CoordsZX prev;
        List<CoordsZX> pathCoords = new List<CoordsZX>();
        if (a == 0 && b == 0)
        {
            return null;
        }
        pathCoords.Add(new CoordsZX(z1, x1));
        if (a >= b)
        {
            x = x1;
            b = _x / a;
            z = z1;
            a = _z / a;
            // The major axis moves by exactly plus or minus 1, so z stays a whole number here and
            // only x is truncated.
            z += a;
            while ((int)z != z2)
            {
                x += b;
                prev = pathCoords[pathCoords.Count - 1];
                // A diagonal jump gets an extra cell that moves along the major axis first.
                // Example (z 0, x 0) to (z 2, x 1) gives (0,0), (1,0), (2,0), (2,1).
                if (Mathf.Abs((int)z - prev.z) == 1 && Mathf.Abs((int)x - prev.x) == 1)
                {
                    pathCoords.Add(new CoordsZX((int)z, prev.x));
                }
                pathCoords.Add(new CoordsZX((int)z, (int)x));
                z += a;
            }
            prev = pathCoords[pathCoords.Count - 1];
            // The same diagonal fill for the last step into the end cell.
            if (Mathf.Abs(z2 - prev.z) == 1 && Mathf.Abs(x2 - prev.x) == 1)
            {
                pathCoords.Add(new CoordsZX(z2, prev.x));
            }
            pathCoords.Add(new CoordsZX(z2, x2));
        }
        else
        {
            z = z1;
            a = _z / b;
            x = x1;
            b = _x / b;
            x += b;
            while ((int)x != x2)
            {
                z += a;
                prev = pathCoords[pathCoords.Count - 1];
                if (Mathf.Abs((int)z - prev.z) == 1 && Mathf.Abs((int)x - prev.x) == 1)
                {
                    pathCoords.Add(new CoordsZX(prev.z, (int)x));
                }
                pathCoords.Add(new CoordsZX((int)z, (int)x));
                x += b;
            }
            prev = pathCoords[pathCoords.Count - 1];
            if (Mathf.Abs(z2 - prev.z) == 1 && Mathf.Abs(x2 - prev.x) == 1)
            {
                pathCoords.Add(new CoordsZX(prev.z, x2));
            }
            pathCoords.Add(new CoordsZX(z2, x2));
        }
        return pathCoords;
    }

    /// <summary>
    /// Appends cells to recPathCoords along the straight line from start to finish. Each blocked
    /// stretch is replaced by a wall-following detour from the last good cell to the first cell
    /// past the blockage.
    /// </summary>
    private void SearchPathAroundObstacles(int z1, int x1, int z2, int x2, bool searchShortest)
    {
        recPrePath.Clear();
        recCurrentCoords = new CoordsZX();
        recCrossVector = new CoordsZX();
        recRightV = new CoordsZX();
        recLeftV = new CoordsZX();
        recStartCoords = new CoordsZX();
        recFinishCoords = new CoordsZX();

        recPrePath = DirectPathCoords(z1, x1, z2, x2);
        if (recPrePath == null)
        {
            recPrePath = new List<CoordsZX>();
            return;
        }
        int i = 0, j;
        List<CoordsZX> shortest = new List<CoordsZX>();

        while (i < recPrePath.Count)
        {
            // A blocked first cell stops the search with nothing added. This also guarantees i is
            // at least 1 whenever the detour branch below reads i - 1.
            if (!CellWalkable(recPrePath[i]) && i == 0)
            {
                return;
            }
            // Blocked means the cell itself is unwalkable or a wall lies between it and the
            // previous line cell.
            if (!CellWalkable(recPrePath[i]) || (i > 0 && HasWall(recPrePath[i - 1], recPrePath[i])))
            {
                recSubPath.Clear();
                recSubPath.Add(new CoordsZX(recPrePath[i - 1]));
                recStartCoords.Set(recPrePath[i - 1]);
                // Both followers start from the same probe direction, derived from the step that
                // was blocked.
                recRightV = (recPrePath[i] - recPrePath[i - 1]).ToCrossVector();
                recLeftV = (recPrePath[i] - recPrePath[i - 1]).ToCrossVector();
                // Skips line cells until one is walkable with a clear step to the next, or the
                // line runs out; that cell becomes the detour's finish.
                while (i + 1 < recPrePath.Count && (!CellWalkable(recPrePath[i]) || HasWall(recPrePath[i], recPrePath[i + 1])))
                {
                    i++;
                }
                if (i > 0 && i < recPrePath.Count)
                {
                    recFinishCoords.Set(recPrePath[i]);
                    recCurrentCoords.Set(recStartCoords);
                    // Reading Set as (z, x), as the moves do, forward is the probe direction
                    // turned 90 degrees. For a probe of x +1, forward is z +1, so the probe is on
                    // the right.
                    recCrossVector.Set(recRightV.x, -recRightV.z);
                    rec_iteration = 0;
                    SearchSubPath_RightHand();
                    recSubPath.Add(new CoordsZX(recFinishCoords));

                    // A sub-path of one entry holds only the finish: the right-hand run hit
                    // REC_LIMIT and was cleared. The left-hand run is then tried, and it is always
                    // tried when searchShortest is set.
                    if (recSubPath.Count == 1 || searchShortest)
                    {
                        if (searchShortest)
                        {
                            shortest = new List<CoordsZX>();
                            shortest.AddRange(recSubPath);
                        }
                        recSubPath.Clear();
                        recSubPath.Add(new CoordsZX(recStartCoords));
                        recCurrentCoords.Set(recStartCoords);
                        recCrossVector.Set(-recLeftV.x, recLeftV.z);
                        rec_iteration = 0;
                        SearchSubPath_LeftHand();
                        recSubPath.Add(new CoordsZX(recFinishCoords));
                        if (searchShortest)
                        {
                            // With both runs successful, the one with fewer entries wins, the
                            // right-hand run on a tie. Otherwise whichever has more than the
                            // finish is used.
                            if (shortest.Count > 1 && recSubPath.Count > 1)
                            {
                                if (shortest.Count > recSubPath.Count)
                                {
                                    shortest = recSubPath;
                                }
                            }
                            else
                            {
                                shortest = shortest.Count > 1 ? shortest : recSubPath;
                            }
                        }
                        else
                        {
                            // When the right-hand run failed, shortest is still empty or is the
                            // static recSubPath itself, so the left-hand result is what is used.
                            shortest = shortest.Count > 1 ? shortest : recSubPath;
                        }
                        // Index 0 is the start cell, already in recPathCoords. If both runs
                        // failed, only the finish remains and this stretch adds no cells.
                        for (j = 1; j < shortest.Count; j++)
                        {
                            recPathCoords.Add(shortest[j]);
                        }
                    }
                    else
                    {
                        for (j = 1; j < recSubPath.Count; j++)
                        {
                            recPathCoords.Add(recSubPath[j]);
                        }
                    }
                }
                // Moves past the finish cell, which the detour has already added.
                i++;
            }
            else
            {
                recPathCoords.Add(recPrePath[i]);
                i++;
            }
        }
    }

    /// <summary>
    /// True when the target cell is unwalkable or a wall ray of 1.2 cells from the first centre
    /// towards the target hits. The source cell is not checked.
    /// </summary>
    bool HasWall(int z1, int x1, int z2, int x2)
    {
        if (!CellWalkable(z2, x2))
        {
            return true;
        }
        if (Physics.Raycast(GetPoint(z1, x1), GetPoint(z2, x2) - GetPoint(z1, x1), cellSize * 1.2f, wallLayers))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as the int overload but with a 1.1-cell ray; the straight-line walk in
    /// SearchPathAroundObstacles uses this one.
    /// </summary>
    bool HasWall(CoordsZX coords1, CoordsZX coords2)
    {
        if (!CellWalkable(coords2.z, coords2.x))
        {
            return true;
        }
        if (Physics.Raycast(GetPoint(coords1.z, coords1.x), GetPoint(coords2.z, coords2.x) - GetPoint(coords1.z, coords1.x), cellSize * 1.1f, wallLayers))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Right-hand wall follower, one turn or move per recursive call. It probes right and steps
    /// there if free, else steps forward, else turns left on the spot. It stops on reaching
    /// recFinishCoords, or clears recSubPath at REC_LIMIT.
    /// </summary>
    private void SearchSubPath_RightHand()
    {
        rec_iteration++;
        if (rec_iteration >= REC_LIMIT)
        {
            recSubPath.Clear();
            return;
        }
        if (HasWall(recCurrentCoords.z, recCurrentCoords.x, recCurrentCoords.z + recRightV.z, recCurrentCoords.x + recRightV.x))
        {
            if (HasWall(recCurrentCoords.z, recCurrentCoords.x, recCurrentCoords.z + recCrossVector.z, recCurrentCoords.x + recCrossVector.x))
            {
                // Right and forward both blocked: the old forward becomes the probe and forward
                // turns another 90 degrees. Facing z +1 with the probe on x +1, it now faces x -1
                // and probes z +1.
                recRightV.Set(recCrossVector.z, recCrossVector.x);
                recCrossVector.Set(recRightV.x, -recRightV.z);
                SearchSubPath_RightHand();
            }
            else
            {
                recSubPath.Add(new CoordsZX(recCurrentCoords));
                // Records the cell being left, then moves forward; the finish is added by the
                // caller, not here.
                recCurrentCoords.Set(recCurrentCoords.z + recCrossVector.z, recCurrentCoords.x + recCrossVector.x);
                if (recCurrentCoords.IsEqual(recFinishCoords))
                {
                    return;
                }
                SearchSubPath_RightHand();
            }
        }
        else
        {
            recSubPath.Add(new CoordsZX(recCurrentCoords));
            recCurrentCoords.Set(recCurrentCoords.z + recRightV.z, recCurrentCoords.x + recRightV.x);
            // After stepping right, the old right becomes forward and the probe turns to the new
            // right. Facing x +1, it probes z -1.
            recCrossVector.Set(recRightV.z, recRightV.x);
            recRightV.Set(-recCrossVector.x, recCrossVector.z);
            if (recCurrentCoords.IsEqual(recFinishCoords))
            {
                return;
            }
            SearchSubPath_RightHand();
        }
    }

    /// <summary>
    /// Mirror of SearchSubPath_RightHand. It probes left, else steps forward, else turns right, and
    /// it shares rec_iteration, REC_LIMIT and recSubPath with it.
    /// </summary>
    private void SearchSubPath_LeftHand()
    {
        rec_iteration++;
        if (rec_iteration >= REC_LIMIT)
        {
            recSubPath.Clear();
            return;
        }
        if (HasWall(recCurrentCoords.z, recCurrentCoords.x, recCurrentCoords.z + recLeftV.z, recCurrentCoords.x + recLeftV.x))
        {
            if (HasWall(recCurrentCoords.z, recCurrentCoords.x, recCurrentCoords.z + recCrossVector.z, recCurrentCoords.x + recCrossVector.x))
            {
                // Left and forward both blocked: forward becomes the probe and the new forward is
                // that vector turned the other way from the right-hand case.
                recLeftV.Set(recCrossVector.z, recCrossVector.x);
                recCrossVector.Set(-recLeftV.x, recLeftV.z);
                SearchSubPath_LeftHand();
            }
            else
            {
                recSubPath.Add(new CoordsZX(recCurrentCoords));
                recCurrentCoords.Set(recCurrentCoords.z + recCrossVector.z, recCurrentCoords.x + recCrossVector.x);
                if (recCurrentCoords.IsEqual(recFinishCoords))
                {
                    return;
                }
                SearchSubPath_LeftHand();
            }
        }
        else
        {
            recSubPath.Add(new CoordsZX(recCurrentCoords));
            recCurrentCoords.Set(recCurrentCoords.z + recLeftV.z, recCurrentCoords.x + recLeftV.x);
            recCrossVector.Set(recLeftV.z, recLeftV.x);
            // After stepping left, forward becomes the old left and the probe turns to the new
            // left. Facing x +1, it probes z +1.
            recLeftV.Set(recCrossVector.x, -recCrossVector.z);
            if (recCurrentCoords.IsEqual(recFinishCoords))
            {
                return;
            }
            SearchSubPath_LeftHand();
        }
    }
}
