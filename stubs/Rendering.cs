// Stand-in for UnityEngine's rendering types: Camera, Material, Renderer and its kinds,
// ParticleSystem, Sprite and Gizmos. Nothing is drawn.
using System;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine;

public class Camera : Behaviour
{
    public float fieldOfView = 60;
    public float aspect = 16f / 9f;

    // The first enabled camera on an active object.
    public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);

    public Ray ViewportPointToRay(Vector3 position)
    {
        float h = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        Vector3 direction = transform.forward
            + transform.right * ((position.x * 2 - 1) * h * aspect)
            + transform.up * ((position.y * 2 - 1) * h);
        return new Ray(transform.position, direction);
    }
}

public class Material : Object
{
    public Color color = Color.white;

    /// <summary>
    /// Only _Color is kept and any other property name is dropped here, unlike Unity, which stores
    /// each named property.
    /// </summary>
    public void SetColor(string name, Color value)
    {
        if (name == "_Color") color = value;
    }
}

public class Renderer : Component
{
    // Stand-in extra: the box of the mesh in local space (a unit cube unless the host sets it).
    public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
    public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
    [SerializeField] Material[] sharedMaterials = new Material[0];

    public Bounds bounds => Bounds.World(transform, localBounds.center, localBounds.size);

    public Material[] materials
    {
        get => (Material[])sharedMaterials.Clone();
        set => sharedMaterials = (Material[])(value ?? new Material[0]).Clone();
    }

    public Material material
    {
        // Gives back the shared material itself, where Unity's getter hands out a copy made for
        // this renderer.
        get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
        set => sharedMaterials = new[] { value };
    }
}

public class MeshRenderer : Renderer { }

public class SkinnedMeshRenderer : Renderer { }

public class LineRenderer : Renderer
{
    [SerializeField] Vector3[] positions = new Vector3[0];

    public int positionCount
    {
        get => positions.Length;
        set => Array.Resize(ref positions, Math.Max(0, value));
    }

    public void SetPositions(Vector3[] values) => Array.Copy(values, positions, Math.Min(values.Length, positions.Length));
}

public class ParticleSystem : Component
{
    /// <summary>
    /// Does nothing here; Unity's Stop halts the system's emission.
    /// </summary>
    public void Stop() { }
}

public class Sprite : Object { }

public static class Gizmos
{
    public static Color color { get; set; }

    public static void DrawCube(Vector3 center, Vector3 size) { }
}
