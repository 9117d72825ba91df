// Stand-in for UnityEngine's physics: box colliders, raycasts and trigger messages. Rigidbody and
// Joint only keep their values; nothing moves by itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;

    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

    public Rigidbody attachedRigidbody
    {
        get
        {
            for (Transform t = transform; t is not null; t = t.parent)
            {
                if (t.TryGetComponent(out Rigidbody rb)) return rb;
            }
            return null;
        }
    }
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    public override Bounds bounds => Bounds.World(transform, center, size);
}

public class Rigidbody : Component
{
    public bool isKinematic;
    public float mass = 1;
    public float linearDamping;

    public void AddForce(Vector3 force) { }
    public void AddRelativeForce(Vector3 force) { }
    public void AddTorque(Vector3 torque) { }
}

public class Joint : Component { }

public static class Physics
{
    static List<(Collider, Collider)> contacts = new List<(Collider, Collider)>();

    static List<Collider> Live() =>
        Engine.components.OfType<Collider>().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy).ToList();

    // As in Unity, a collider that contains the origin is not hit; triggers are hit.
    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1)
    {
        // The default mask of -1 includes every layer, even Ignore Raycast (layer 2). Unity's
        // default raycast mask leaves that layer out.
        Vector3 dir = direction.normalized;
        if (dir == Vector3.zero) return false;
        return Live().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Hits(c.bounds, origin, dir, maxDistance));
    }

    static bool Hits(Bounds b, Vector3 origin, Vector3 dir, float maxDistance)
    {
        if (b.Contains(origin)) return false;
        float near = 0, far = maxDistance;
        Vector3 min = b.min, max = b.max;
        for (int i = 0; i < 3; i++)
        {
            float o = origin[i], d = dir[i], lo = min[i], hi = max[i];
            if (System.MathF.Abs(d) < 1e-8f)
            {
                if (o < lo || o > hi) return false;
                continue;
            }
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            near = System.MathF.Max(near, t1);
            far = System.MathF.Min(far, t2);
            if (near > far) return false;
        }
        return true;
    }

    // One frame of trigger messages between each trigger and each collider it overlaps (not on the
    // same object or rigidbody), to the scripts of both: Exit for contacts that ended, Enter for new
    // ones, Stay for lasting ones.
    internal static void Step()
    {
        List<Collider> live = Live();
        var now = new List<(Collider, Collider)>();
        for (int i = 0; i < live.Count; i++)
        {
            for (int j = i + 1; j < live.Count; j++)
            {
                Collider a = live[i], b = live[j];
                // A pair only needs one trigger here; neither collider needs a Rigidbody. Unity
                // sends trigger messages only when at least one of the two has a Rigidbody
                // attached.
                if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject) continue;
                Rigidbody rb = a.attachedRigidbody;
                if (rb != null && rb == b.attachedRigidbody) continue;
                if (a.bounds.Intersects(b.bounds)) now.Add(a.GetEntityId() < b.GetEntityId() ? (a, b) : (b, a));
            }
        }
        List<(Collider, Collider)> before = contacts;
        contacts = now;
        foreach (var pair in before.Except(now)) Send(pair, "OnTriggerExit");
        foreach (var pair in now) Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
    }

    static void Send((Collider a, Collider b) pair, string message)
    {
        Deliver(pair.a.gameObject, message, pair.b);
        Deliver(pair.b.gameObject, message, pair.a);
    }

    static void Deliver(GameObject go, string message, Collider other)
    {
        if (go.destroyed || !go.activeInHierarchy) return;
        foreach (Component c in go.components.ToArray())
        {
            if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, message, other);
        }
    }

    internal static void Reset() => contacts.Clear();
}
