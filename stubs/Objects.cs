// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, and coroutines with their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    static int lastId;
    readonly int id = ++lastId;
    string objectName = "";
    internal bool destroying, destroyed;

    public virtual string name { get => objectName; set => objectName = value; }

    public int GetEntityId() => id;

    public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original);
    public static void Destroy(Object obj) => Engine.Destroy(obj);
    public static void DestroyImmediate(Object obj) => Engine.DestroyImmediate(obj);

    // Keeps the object's root across scene loads.
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        // A child object marks its whole root to be kept here. Unity keeps only root objects, or
        // components on them; for a child it warns and keeps nothing.
        if (go != null) go.transform.root.gameObject.keepOnLoad = true;
    }

    // As in Unity, a destroyed object compares equal to null.
    static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => id;
    public override string ToString() => $"{name} ({GetType().Name})";
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool keepOnLoad;
    bool active;

    /// <summary>
    /// Any int is accepted here, and Physics.Raycast shifts 1 by it. Unity accepts only layers 0 to
    /// 31 and logs an error for others.
    /// </summary>
    public int layer;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name, params Type[] components)
        : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
    {
        foreach (Type type in components)
        {
            if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }
    }

    internal GameObject(string name, bool rectTransform, bool active)
    {
        this.name = name;
        this.active = active;
        transform = rectTransform ? new RectTransform() : new Transform();
        transform.gameObject = this;
        components.Add(transform);
        Engine.objects.Add(this);
        Engine.components.Add(transform);
    }

    public Transform transform { get; }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroying && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active == value || destroyed) return;
        active = value;
        Engine.SyncTree(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        var component = (Component)Engine.Create(type);
        component.gameObject = this;
        components.Add(component);
        Engine.components.Add(component);
        Engine.Sync(component);
        return component;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in components)
        {
            if (c is T found) return found;
        }
        return default;
    }

    public bool TryGetComponent<T>(out T component)
    {
        component = GetComponent<T>();
        return component != null;
    }

    // The object itself is always searched; below it, only objects active in themselves unless
    // includeInactive.
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var found = new List<T>();
        Collect(transform, found, includeInactive);
        return found.ToArray();
    }

    static void Collect<T>(Transform t, List<T> found, bool includeInactive)
    {
        foreach (Component c in t.gameObject.components)
        {
            if (c is T item) found.Add(item);
        }
        foreach (Transform child in t.children)
        {
            if (includeInactive || child.gameObject.activeSelf) Collect(child, found, includeInactive);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject?.transform;

    public override string name
    {
        get => gameObject is null ? base.name : gameObject.name;
        set { if (gameObject is null) base.name = value; else gameObject.name = value; }
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    internal bool enabledValue = true;

    public bool enabled
    {
        get => enabledValue;
        set
        {
            if (enabledValue == value) return;
            enabledValue = value;
            Engine.Sync(this);
        }
    }

    public bool isActiveAndEnabled => enabledValue && !destroyed && gameObject is not null && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, running, started;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
    public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Engine.Create(typeof(T));
}

public class YieldInstruction { }

public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForSecondsRealtime : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    internal object wait;
    internal int waitFrame;
    internal bool waitInEndOfFrame;
    internal float resumeAt;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        stack.Push(routine);
    }
}
