/*
 * Draws a guide from start to finish. The route comes from matrix.SearchPath, and an optional
 * extra point is appended to it. Each point gets a pooled marker placed at this object's height,
 * and the line renderer is drawn through those markers. Tutor steps set start and finish and call
 * UpdatePath when the player moves, while Clear hides all markers and empties the line.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutor_Way : MonoBehaviour
{
    [SerializeField] public Matrix matrix;
    [SerializeField] public GameObject wayPointPrefab;
    [SerializeField] public LineRenderer lineRenderer;

    public Transform start;
    public Transform finish;

    [SerializeField] public Vector2 randomizePointsSize;

    public Transform additionalFinishPoint;

    /// <summary>
    /// When set, the path is rebuilt every frame regardless of movement.
    /// </summary>
    public bool test;

    List<GameObject> markers = new List<GameObject>();

    void Start()
    {
        if(start != null && finish != null)
        {
            UpdatePath();
        }
    }

    void Update()
    {
        if(test)
        {
            UpdatePath();
        }
    }

    public void UpdatePath()
    {
        List<Vector3> path = matrix.SearchPath(start.position, finish.position, true);
        // With no route and no extra point there is nothing to draw. With an extra point, a
        // missing route still yields a one-point path.
        if (path == null && additionalFinishPoint == null)
        {
            Clear();
            return;
        }

        if (additionalFinishPoint != null)
        {
            if (path == null)
            {
                path = new List<Vector3>();
            }
            path.Add(additionalFinishPoint.position);
        }

        if (path.Count == 0)
        {
            Clear();
            return;
        }

        int i;
        for (i = 0; i < path.Count; i++)
        {
            PoolingObject obj = Pooler.Instance.GetObject(wayPointPrefab);
            obj.transform.SetParent(transform);
            // Random.Range with floats includes both ends, so each marker's scale falls between
            // randomizePointsSize.x and randomizePointsSize.y.
            obj.transform.localScale = Vector3.one * Random.Range(randomizePointsSize.x, randomizePointsSize.y);
            markers.Add(obj.gameObject);

            // The first marker sits on the start transform instead of at path[0].
            if (i == 0)
            {
                markers[i].transform.position = start.position.ToY(transform.position.y);
            }
            else
            {
                markers[i].transform.position = path[i].ToY(transform.position.y);
            }
        }

        Vector3[] pts = new Vector3[i];
        // markers[i] above indexes entries already in the list, so after earlier calls the older
        // markers are the ones repositioned. Everything from index i on, including markers fetched
        // in this call, is hidden and removed, which leaves exactly path.Count markers. For
        // example, a 3-point route plus the extra point leaves 4 markers and 4 line positions.
        for (int j = markers.Count - 1; j >= i; j--)
        {
            markers[j].SetActive(false);
            markers.RemoveAt(j);
        }

        for (i = 0; i < pts.Length; i++)
        {
            pts[i] = markers[i].transform.position;
        }

        lineRenderer.positionCount = pts.Length;
        lineRenderer.SetPositions(pts);
    }

    public void Clear()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            markers[i].SetActive(false);
        }
        markers.Clear();

        lineRenderer.positionCount = 0;
    }
}
