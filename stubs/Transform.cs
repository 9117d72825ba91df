// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, with local and world placement.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    Transform parentValue;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent { get => parentValue; set => SetParent(value); }
    public Transform root => parentValue is null ? this : parentValue.root;
    public int childCount => children.Count;

    public Vector3 position
    {
        get => parentValue is null ? localPosition : parentValue.TransformPoint(localPosition);
        set => localPosition = parentValue is null ? value : parentValue.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => parentValue is null ? localRotation : parentValue.rotation * localRotation;
        set => localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

    // Like Unity's, ignores the skew that rotated parents would give.
    public Vector3 lossyScale => parentValue is null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 point)
    {
        Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
        return parentValue is null ? p : parentValue.TransformPoint(p);
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        Vector3 p = parentValue is null ? point : parentValue.InverseTransformPoint(point);
        return Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
    }

    static Vector3 Divide(Vector3 a, Vector3 b) =>
        new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        if (ReferenceEquals(parent, parentValue)) return;
        for (Transform t = parent; t is not null; t = t.parentValue)
        {
            if (t == this) return;
        }
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        SetParentRaw(parent);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            localScale = parent is null ? scale : Divide(scale, parent.lossyScale);
        }
        Engine.SyncTree(gameObject);
    }

    internal void SetParentRaw(Transform parent)
    {
        parentValue?.children.Remove(this);
        parentValue = parent;
        parent?.children.Add(this);
    }

    // Sibling order is kept among children; root objects have no order here.
    public int GetSiblingIndex() => parentValue is null ? 0 : parentValue.children.IndexOf(this);

    public void SetAsFirstSibling()
    {
        // A root object is left where it is, unlike Unity, where SetAsFirstSibling and
        // SetAsLastSibling also move a root object within the scene's list of root objects.
        if (parentValue is null) return;
        parentValue.children.Remove(this);
        parentValue.children.Insert(0, this);
    }

    public void SetAsLastSibling()
    {
        if (parentValue is null) return;
        parentValue.children.Remove(this);
        parentValue.children.Add(this);
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta = new Vector2(100, 100);
    public Vector2 pivot = new Vector2(0.5f, 0.5f);
}
