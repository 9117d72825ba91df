/*
 * Labels a plane with a type string, extra types and some flags, and tests whether a point falls
 * inside its renderer's bounds on the X and Z axes, ignoring height. ContainsPoint centres the box
 * on the transform position. ContainsPointIgnoreZero centres it on the bounds centre and uses at
 * least 0.5 for each half-size, so very thin meshes still catch nearby points.
 */
using System.Collections.Generic;
using UnityEngine;

public class LandPlane : MonoBehaviour
{
    public string type = "type";
    public List<string> additionalTypes = new List<string>();
    public bool checkType = true;
    public bool checkY = true;

    public bool lockScaleX = false;
    public bool lockScaleZ = false;
	// Use this for initialization
	void Start()
	{
	}

    /// <summary>
    /// Points exactly on an edge count as inside, because only strictly greater or strictly smaller
    /// coordinates are rejected. The MeshRenderer is fetched again on every call.
    /// </summary>
    public bool ContainsPoint(Vector3 point)
    {
        MeshRenderer mesh = GetComponent<MeshRenderer>();
        if (transform.position.z + mesh.bounds.extents.z < point.z)
            return false;
        if (transform.position.z - mesh.bounds.extents.z > point.z)
            return false;
        if (transform.position.x + mesh.bounds.extents.x < point.x)
            return false;
        if (transform.position.x - mesh.bounds.extents.x > point.x)
            return false;
        return true;
    }
    public bool ContainsPointIgnoreZero(Vector3 point)
    {
        MeshRenderer mesh = GetComponent<MeshRenderer>();
        // For example, a mesh with X extents of 0 is treated as 0.5 wide on each side, so a point
        // 0.4 from the centre in X still passes.
        float sizeX = Mathf.Max(mesh.bounds.extents.x, 0.5f);
        float sizeZ = Mathf.Max(mesh.bounds.extents.z, 0.5f);
        if (mesh.bounds.center.z + sizeZ < point.z)
            return false;
        if (mesh.bounds.center.z - sizeZ > point.z)
            return false;
        if (mesh.bounds.center.x + sizeX < point.x)
            return false;
        if (mesh.bounds.center.x - sizeX > point.x)
            return false;
        return true;
    }
}
