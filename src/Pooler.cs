/*
 * Keeps pools of reusable game objects, one or more per prefab, and hands out instances that
 * switch themselves off after a lifetime. GetObject first looks for a free instance in any live
 * pool for the prefab, and builds a new Pool only when none yields one. The CreateEffect methods
 * then place and parent that instance and arm its timer. A coroutine started in OnEnable ticks
 * every pooled object's timer each 0.3 real seconds, and then, at the end of that frame, drops
 * destroyed objects and pools whose container has been destroyed. The first Pooler to run Awake
 * becomes Instance, and any later one removes its own component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pooler : MonoBehaviour
{
    private static Pooler instance;
    public static Pooler Instance { get { return instance; } }
    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Each new pool gets this capacity. A pool that is full and has nothing free yields nothing,
    /// so GetObject then creates another pool for the same prefab.
    /// </summary>
    public int DefaultMaxSize = 20;
    private void OnEnable()
    {
        StartCoroutine(TimersControl());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator TimersControl()
    {
        while (true)
        {
            // Waits in real time, so timers keep running when timeScale is 0. Each tick subtracts
            // the fixed update_cooldown rather than the time that actually passed.
            yield return new WaitForSecondsRealtime(update_cooldown);
            foreach (var pool in pools)
            {
                foreach (var obj in pool.objects)
                {
                    // Unity's overloaded == makes destroyed objects compare equal to null, so they
                    // are skipped here and pruned later.
                    if(obj != null)
                    {
                        obj.CheckTimer(update_cooldown);
                    }
                }
            }

            yield return new WaitForEndOfFrame();
            CheckEmptyPools();
        }
    }

    private void CheckEmptyPools()
    {
        // Pools to drop are collected first and removed after the scan, so the index loop over
        // pools is not disturbed.
        List<Pool> empty_pools = new List<Pool>();
        for (int i = 0; i < pools.Count; i++)
        {
            pools[i].ClearNullReferences();
            // A pool whose container object has been destroyed compares equal to null and is
            // dropped along with its records.
            if(pools[i].poolContainer == null)
            {
                empty_pools.Add(pools[i]);
            }
        }
        for (int i = 0; i < empty_pools.Count; i++)
        {
            pools.Remove(empty_pools[i]);
        }
    }

    private List<Pool> pools = new List<Pool>();

    private float update_cooldown = 0.3f;
    /// <summary>
    /// A new pool is tried only after every existing pool has failed. With a positive
    /// DefaultMaxSize, that pool can always create an instance, which comes back active and not
    /// free.
    /// </summary>
    public PoolingObject GetObject(GameObject prefab)
    {
        var free = FreePoolsObject(prefab);
        if(free == null)
        {
            Pool newPool = new Pool(prefab, DefaultMaxSize);
            pools.Add(newPool);
            return newPool.GetFreeObject(prefab);
        }
        else
        {
            return free;
        }
    }

    /// <summary>
    /// Fills the first live pool for this prefab with inactive instances, or creates one and fills
    /// it. FullGenerate stops at MaxSize, so instances the pool already has count toward the total.
    /// </summary>
    internal void InitializePool(GameObject prefab)
    {
        foreach (var pool in pools)
        {
            if(pool.poolContainer != null && pool.originalRefPrefab == prefab)
            {
                pool.FullGenerate(prefab);
                return;
            }
        }
        var new_pool = new Pool(prefab, DefaultMaxSize);
        new_pool.FullGenerate(prefab);
        pools.Add(new_pool);
    }

    /// <summary>
    /// Create game object from pool
    /// </summary>
    public GameObject CreateEffect(GameObject prefab, Vector3 _position, Transform _parent = null, float _lifetime = 2f)
    {
        // A null prefab returns null before any pool is touched.
        if(prefab == null)
        {
            return null;
        }
        PoolingObject obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(_parent);
        obj.gameObject.transform.position = _position;
        // After _lifetime seconds the object's particle system is stopped, and the object is
        // disabled 0.5 s later. A lifetime of 0 disables it at once.
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    /// <summary>
    /// Same as the overload above with a rotation added. Note that the lifetime and parent
    /// parameters come in the opposite order.
    /// </summary>
    public GameObject CreateEffect(GameObject prefab, Vector3 _position, Quaternion _rotation, float _lifetime = 2f, Transform _parent = null)
    {
        if (prefab == null)
        {
            return null;
        }
        PoolingObject obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(_parent);
        obj.gameObject.transform.position = _position;
        obj.gameObject.transform.rotation = _rotation;
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }
    
    public GameObject CreateEffect(GameObject prefab, float _lifetime = 2f, Transform _parent = null)
    {
        if (prefab == null)
        {
            return null;
        }
        // The instance keeps whatever position it had the last time it was used.
        PoolingObject obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(_parent);
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }


    public GameObject CreateEffect(GameObject prefab, Vector3 pos, float _lifetime = 2f)
    {
        if (prefab == null)
        {
            return null;
        }
        PoolingObject obj = GetObject(prefab);
        // Detaches the instance to the scene root before placing it in world space.
        obj.gameObject.transform.SetParent(null);
        obj.gameObject.transform.position = pos;
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    public GameObject CreateEffectLocal(GameObject prefab, Transform _parent, float _lifetime = 2f)
    {
        if (prefab == null)
        {
            return null;
        }
        PoolingObject obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(_parent);
        // Zeroing the local position and angles puts the instance exactly at the parent's origin,
        // aligned with it.
        obj.gameObject.transform.localPosition = Vector3.zero;
        obj.gameObject.transform.localEulerAngles = Vector3.zero;
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    /// <summary>
    /// Returns from the first live pool for the prefab that gives an object. GetFreeObject may
    /// create a new instance while the pool is under MaxSize, so the result is not always a reused
    /// one.
    /// </summary>
    private PoolingObject FreePoolsObject(GameObject prefab)
    {
        foreach (var pool in pools)
        {
            if (pool.poolContainer != null && pool.originalRefPrefab == prefab)
            {
                PoolingObject free = pool.GetFreeObject(prefab);
                if (free != null)
                {
                    return free;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// objects holds every instance the pool has made. FreedObject holds the ones ready to reuse,
    /// and PoolingObject.OnDisable puts an instance back into it.
    /// </summary>
    public class Pool
    {
        public GameObject originalRefPrefab;
        public GameObject poolContainer;
        public int MaxSize = 10;
        public HashSet<PoolingObject> objects = new HashSet<PoolingObject>();
        public List<PoolingObject> FreedObject = new List<PoolingObject>();

        public Pool(GameObject prefab, int _MaxSize)
        {
            originalRefPrefab = prefab;
            MaxSize = _MaxSize;
            // The container is created at the scene root, and every instance of this pool is
            // parented under it.
            poolContainer = new GameObject();
            poolContainer.name = "Pool_" + originalRefPrefab.name + "_" + originalRefPrefab.GetEntityId();
        }

        /// <summary>
        /// Destroyed entries are collected first because a HashSet cannot be changed while it is
        /// being enumerated. In FreedObject the index steps back after each RemoveAt so the item
        /// that slides into that slot is not skipped.
        /// </summary>
        public void ClearNullReferences()
        {
            List<PoolingObject> nullObjects = new List<PoolingObject>();
            foreach (var o in objects)
            {
                if(o == null)
                {
                    nullObjects.Add(o);
                }
            }
            for (int i = 0; i < FreedObject.Count; i++)
            {
                if(FreedObject[i] == null)
                {
                    FreedObject.RemoveAt(i);
                    i--;
                }
            }
            for (var index = 0; index < nullObjects.Count; index++)
            {
                objects.Remove(nullObjects[index]);
            }
        }
        
        /// <summary>
        /// Destroys every live instance and empties both collections, but leaves the container
        /// object in place.
        /// </summary>
        public void ClearPool()
        {
            foreach (var item in objects)
            {
                if(item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            FreedObject.Clear();
            objects.Clear();
        }

        public void FullGenerate(GameObject prefab)
        {
            if(originalRefPrefab != prefab)
            {
                originalRefPrefab = prefab;
            }
            // Each call to PreGenerateObject returns early once the pool is full, so the pool ends
            // with at most MaxSize objects.
            for (int i = 0; i < MaxSize; i++)
            {
                PreGenerateObject(prefab);
            }
        }

        /// <summary>
        /// Don`t use directly. Only external use in Pooler.InitializePool
        /// </summary>
        private PoolingObject PreGenerateObject(GameObject prefab) 
        {
            if(objects.Count == MaxSize)
            {
                return null;
            }
            GameObject new_object = Object.Instantiate(prefab);
            // The object is deactivated before PoolingObject is added, so that component's
            // OnDisable never fires here. The explicit FreedObject.Add below is what registers it
            // as free.
            new_object.SetActive(false);
            new_object.transform.SetParent(poolContainer.transform);
            new_object.transform.localScale = prefab.transform.localScale;

            var pobj = new_object.AddComponent<PoolingObject>();
            pobj.free = true;
            pobj.MyPool = this;
            pobj.poolParent = poolContainer.transform;
            objects.Add(pobj);
            FreedObject.Add(pobj);
            return pobj;
        }
        /// <summary>
        /// Don`t use directly. Only external use in Pool.GetFreeObject 
        /// </summary>
        private PoolingObject GenerateObject(GameObject prefab)
        {
            // Unlike PreGenerateObject, this leaves the object active, marks it busy and keeps it
            // out of FreedObject. It returns null once the pool holds MaxSize objects.
            if (objects.Count == MaxSize)
            {
                return null;
            }
            GameObject new_object = Object.Instantiate(prefab);
            new_object.transform.SetParent(poolContainer.transform);
            new_object.transform.localScale = prefab.transform.localScale;

            var pobj = new_object.AddComponent<PoolingObject>();
            pobj.free = false;
            pobj.MyPool = this;
            pobj.poolParent = poolContainer.transform;
            objects.Add(pobj);
            return pobj;
        }

        public PoolingObject GetFreeObject(GameObject prefab)
        {
            // A request for a different prefab gets null, which sends the caller on to another
            // pool.
            if (originalRefPrefab != prefab)
            {
                return null;
            }
            if (FreedObject.Count > 0)
            {
                for (int i = 0; i < FreedObject.Count; i++)
                {
                    // The first entry that is still alive is used. Destroyed entries in front of
                    // it stay in the list until ClearNullReferences runs.
                    PoolingObject obj = FreedObject[i];
                    if (obj != null)
                    {
                        obj.gameObject.SetActive(true);
                        obj.free = false;
                        FreedObject.RemoveAt(i);
                        return obj;
                    }
                }
            }
            PoolingObject newObject = GenerateObject(prefab);
            if(newObject == null)
            {
                return null;
            }
            else
            {
                newObject.free = false;
                newObject.gameObject.SetActive(true);
                return newObject;
            }
        }
    }
}
