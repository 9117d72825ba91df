// Stand-in internals of the Unity player loop: the live objects, the script messages found by
// reflection, coroutines, destruction and Instantiate's cloning. Host.Frame drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

internal static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Component> components = new List<Component>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<Object> pendingDestroy = new List<Object>();
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
    static readonly Type[] colliderArg = { typeof(Collider) };
    internal static int frame;
    static bool inEndOfFrame;

    internal static void Reset()
    {
        objects.Clear();
        components.Clear();
        coroutines.Clear();
        pendingDestroy.Clear();
        frame = 0;
    }

    static MethodInfo Find(Type type, string name, Type[] args)
    {
        var key = (type, name, args.Length);
        if (methods.TryGetValue(key, out MethodInfo found)) return found;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            found = t.GetMethod(name, flags, null, args, null);
        }
        return methods[key] = found;
    }

    internal static object Call(MonoBehaviour target, string name) => Invoke(target, name, Type.EmptyTypes, null);
    internal static object Call(MonoBehaviour target, string name, Collider other) => Invoke(target, name, colliderArg, new object[] { other });

    static object Invoke(MonoBehaviour target, string name, Type[] signature, object[] args)
    {
        MethodInfo method = Find(target.GetType(), name, signature);
        if (method == null) return null;
        try
        {
            return method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
            return null;
        }
    }

    /// <summary>
    /// A name that no script on the object defines is skipped without a word here, whereas Unity's
    /// SendMessage and animation events log an error when there is no receiver.
    /// </summary>
    internal static void SendMessage(GameObject go, string name)
    {
        foreach (Component c in go.components.ToArray())
        {
            if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, name);
        }
    }

    // Brings a script's Awake/OnEnable/OnDisable state in line with its object's and its own.
    internal static void Sync(Component component)
    {
        if (component is not MonoBehaviour mb || mb.destroyed || mb.gameObject is null) return;
        bool Active() => !mb.destroying && mb.gameObject.activeInHierarchy;
        if (Active() && !mb.awoken)
        {
            mb.awoken = true;
            Call(mb, "Awake");
        }
        bool run = Active() && mb.awoken && mb.enabled;
        if (run && !mb.running)
        {
            mb.running = true;
            Call(mb, "OnEnable");
        }
        else if (!run && mb.running)
        {
            mb.running = false;
            Call(mb, "OnDisable");
        }
        if (!Active()) StopAllCoroutines(mb);
    }

    internal static void SyncTree(GameObject go)
    {
        foreach (Component c in Tree(go).SelectMany(g => g.components).ToList()) Sync(c);
    }

    static List<GameObject> Tree(GameObject go)
    {
        var tree = new List<GameObject> { go };
        for (int i = 0; i < tree.Count; i++)
        {
            tree.AddRange(tree[i].transform.children.Select(t => t.gameObject));
        }
        return tree;
    }

    internal static void SyncAll()
    {
        foreach (Component c in components.ToArray()) Sync(c);
    }

    internal static void StartPending()
    {
        foreach (Component c in components.ToArray())
        {
            if (c is MonoBehaviour mb && mb.running && !mb.started && !mb.destroyed)
            {
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }
    }

    internal static void CallAll(string name)
    {
        foreach (Component c in components.ToArray())
        {
            if (c is MonoBehaviour mb && mb.running && mb.started && !mb.destroyed) Call(mb, name);
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null) return null;
        if (owner.gameObject is null || !owner.gameObject.activeInHierarchy)
        {
            Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
            return null;
        }
        var co = new Coroutine(owner, routine);
        coroutines.Add(co);
        Step(co);
        return co;
    }

    internal static void StopCoroutine(Coroutine co)
    {
        if (co != null) co.done = true;
    }

    internal static void StopAllCoroutines(MonoBehaviour owner)
    {
        foreach (Coroutine co in coroutines)
        {
            if (co.owner == owner) co.done = true;
        }
    }

    static void Step(Coroutine co)
    {
        while (!co.done)
        {
            IEnumerator top = co.stack.Peek();
            bool more;
            try
            {
                more = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            if (co.done) return;
            if (!more)
            {
                co.stack.Pop();
                if (co.stack.Count == 0) Finish(co);
                continue;
            }
            if (top.Current is IEnumerator nested)
            {
                co.stack.Push(nested);
                continue;
            }
            co.wait = top.Current;
            co.waitFrame = frame;
            co.waitInEndOfFrame = inEndOfFrame;
            co.resumeAt = top.Current switch
            {
                WaitForSeconds w => Time.time + w.seconds,
                WaitForSecondsRealtime w => Time.realtimeSinceStartup + w.seconds,
                _ => 0
            };
            return;
        }
    }

    // A coroutine waiting for this one goes on at once, as in Unity.
    static void Finish(Coroutine co)
    {
        co.done = true;
        foreach (Coroutine waiting in coroutines.ToArray())
        {
            if (waiting.wait == co && !waiting.done) Step(waiting);
        }
    }

    static bool Ready(Coroutine co, bool endOfFrame)
    {
        const float epsilon = 1e-5f;
        if (co.wait is WaitForEndOfFrame) return endOfFrame && (co.waitFrame < frame || !co.waitInEndOfFrame);
        if (endOfFrame || co.waitFrame >= frame) return false;
        // Any yield value not listed above, null included, resumes on the next frame's pass here,
        // whereas Unity ties some others, such as WaitForFixedUpdate, to the physics step.
        return co.wait switch
        {
            WaitForSeconds => Time.time + epsilon >= co.resumeAt,
            WaitForSecondsRealtime => Time.realtimeSinceStartup + epsilon >= co.resumeAt,
            Coroutine other => other.done,
            _ => true
        };
    }

    internal static void RunCoroutines(bool endOfFrame)
    {
        inEndOfFrame = endOfFrame;
        foreach (Coroutine co in coroutines.ToArray())
        {
            if (!co.done && Ready(co, endOfFrame)) Step(co);
        }
        inEndOfFrame = false;
        coroutines.RemoveAll(co => co.done);
    }

    internal static void Destroy(Object obj)
    {
        if (obj is null || obj.destroyed || pendingDestroy.Contains(obj)) return;
        pendingDestroy.Add(obj);
    }

    internal static void FlushDestroy()
    {
        while (pendingDestroy.Count > 0)
        {
            Object obj = pendingDestroy[0];
            pendingDestroy.RemoveAt(0);
            DestroyImmediate(obj);
        }
    }

    internal static void DestroyImmediate(Object obj)
    {
        if (obj is null || obj.destroyed) return;
        switch (obj)
        {
            case GameObject go:
                List<GameObject> tree = Tree(go);
                tree.ForEach(g => g.destroying = true);
                List<Component> all = tree.SelectMany(g => g.components).ToList();
                Remove(all);
                go.transform.SetParentRaw(null);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                }
                break;
            // Destroying a Transform is ignored silently here, whereas Unity logs an error and
            // keeps the Transform.
            case Transform:
                break;
            case Component c:
                c.destroying = true;
                Remove(new List<Component> { c });
                c.gameObject.components.Remove(c);
                break;
            default:
                obj.destroyed = true;
                break;
        }
    }

    static void Remove(List<Component> list)
    {
        list.ForEach(Sync);
        foreach (Component c in list)
        {
            if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
        }
        foreach (Component c in list)
        {
            c.destroyed = true;
            components.Remove(c);
        }
    }

    // A new object whose serialized fields are filled in, as Unity's serializer does.
    internal static object Create(Type type)
    {
        object obj = New(type);
        InitSerialized(obj, 0);
        return obj;
    }

    static object New(Type type) =>
        type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true)
            : RuntimeHelpers.GetUninitializedObject(type);

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(flags))
            {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && IsSerializable(f.FieldType)) yield return f;
            }
        }
    }

    static bool IsSerializable(Type t)
    {
        if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
        if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
        return IsSerializableClass(t);
    }

    static bool IsSerializableClass(Type t) =>
        t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
        && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;

    static void InitSerialized(object obj, int depth)
    {
        // Nesting stops past depth 7 here. A class field at depth 8 is created, but its own fields
        // are left unfilled, whereas Unity's serializer limit is 10 levels.
        if (depth > 7) return;
        foreach (FieldInfo f in SerializedFields(obj.GetType()))
        {
            if (f.GetValue(obj) != null || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
            Type t = f.FieldType;
            if (t == typeof(string)) f.SetValue(obj, "");
            else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType || typeof(UnityEventBase).IsAssignableFrom(t)) f.SetValue(obj, Activator.CreateInstance(t));
            else
            {
                object value = New(t);
                InitSerialized(value, depth + 1);
                f.SetValue(obj, value);
            }
        }
    }

    internal static T Clone<T>(T original) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        switch (original)
        {
            case GameObject go:
                return (T)(Object)CloneTree(go, map);
            case Component c:
                CloneTree(c.gameObject, map);
                return (T)map[c];
            default:
                var copy = (Object)New(original.GetType());
                CopySerialized(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
        }
    }

    // Clones the hierarchy inactive, copies the serialized fields with references inside the
    // hierarchy pointing to the clones, then activates it, so Awake sees the copied fields.
    static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
    {
        GameObject root = CloneObjects(original, null, map, false);
        foreach (var pair in map)
        {
            if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabledValue = b.enabledValue;
            if (pair.Key is Component c && c is not Transform || pair.Key is RectTransform) CopySerialized(pair.Key, pair.Value, map, 0);
        }
        root.name = original.name + "(Clone)";
        root.transform.localPosition = original.transform.position;
        root.transform.localRotation = original.transform.rotation;
        root.SetActive(original.activeSelf);
        return root;
    }

    static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, bool active)
    {
        var go = new GameObject(src.name, src.transform is RectTransform, active) { layer = src.layer };
        map[src] = go;
        map[src.transform] = go.transform;
        go.transform.SetParentRaw(parent);
        go.transform.localPosition = src.transform.localPosition;
        go.transform.localRotation = src.transform.localRotation;
        go.transform.localScale = src.transform.localScale;
        foreach (Component c in src.components)
        {
            if (c is Transform) continue;
            var copy = (Component)New(c.GetType());
            copy.gameObject = go;
            go.components.Add(copy);
            components.Add(copy);
            map[c] = copy;
        }
        foreach (Transform child in src.transform.children)
        {
            CloneObjects(child.gameObject, go.transform, map, child.gameObject.activeSelf);
        }
        return go;
    }

    static void CopySerialized(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        foreach (FieldInfo f in SerializedFields(src.GetType()))
        {
            f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }
    }

    static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
    {
        switch (value)
        {
            case null:
                return null;
            case Object o:
                return map.TryGetValue(o, out Object clone) ? clone : o;
            case string:
            case ValueType:
                return value;
            case UnityEventBase e:
                return e.Copy();
            case Array array:
                Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) newArray.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                return newArray;
            case IList list:
                var newList = (IList)Activator.CreateInstance(list.GetType());
                foreach (object item in list) newList.Add(CloneValue(item, map, depth));
                return newList;
        }
        // Past depth 7, a nested serializable class is copied as null here, a lower cut than
        // Unity's limit of 10 levels.
        if (depth > 7) return null;
        object copy = New(value.GetType());
        CopySerialized(value, copy, map, depth + 1);
        return copy;
    }
}
