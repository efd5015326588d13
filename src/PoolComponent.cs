/*
 * Object pooling for prefabs that carry a PoolComponent. A static cache, keyed by the prefab's
 * instance id, holds a stack of inactive instances ready for reuse and a list of every instance
 * ever made. Spawn fills a pool the first time a prefab is seen, pops an instance or instantiates
 * a new one, activates it, and then runs the OnSpawn hooks. Unspawn runs the unspawn and reset
 * hooks, deactivates the instance, and pushes it back onto the stack. DestroyAll destroys every
 * instance of a prefab and drops its cache entry.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class PoolComponent : MonoBehaviour
{
    /// <summary>
    /// Subscribers are stored per instance, so they stay attached across spawn and unspawn cycles.
    /// </summary>
    public event Action OnSpawnEvent
    {
        add
        {
            m_OnSpawn += value;
        }
        remove
        {
            m_OnSpawn -= value;
        }
    }
    public event Action OnUnspawnEvent
    {
        add
        {
            m_OnUnspawn += value;
        }
        remove
        {
            m_OnUnspawn -= value;
        }
    }
    private Action m_OnSpawn;
    private Action m_OnUnspawn;

    /// <summary>
    /// One cache entry per prefab. poolStack holds only idle instances, while poolCollection holds
    /// every instance created for the prefab, whether active or idle.
    /// </summary>
    private class PooledPrefab
    {
        public GameObject prefab;
        public Stack<PoolComponent> poolStack;
        public BetterList<PoolComponent> poolCollection;

        public int GetPrefabId()
        {
            return prefab.GetInstanceID();
        }
    }


    private const int k_InitialPoolSize = 16;
    /// <summary>
    /// Shared by all pooled prefabs across the whole app, keyed by the prefab's instance id.
    /// </summary>
    private static Dictionary<int, PooledPrefab> s_poolableCache = new Dictionary<int, PooledPrefab>();

    /// <summary>
    /// True from the start of Unspawn and while the instance sits in its pool stack. It stops a
    /// second Unspawn from pushing the same instance twice.
    /// </summary>
    private bool m_Pooled = false;

    /// <summary>
    /// Left at -1 until PrePoolPrefab or Spawn assigns it. On a prefab it equals the prefab's own
    /// instance id; on an instance it points to the prefab that made it.
    /// </summary>
    private int m_PrefabId = -1;
    public int prefabId
    {
        get { return m_PrefabId; }
    }

    /// <summary>
    /// Returns this instance to its prefab's pool. It has no effect if the instance is already
    /// pooled.
    /// </summary>
    public virtual void Unspawn()
    {
        if (m_PrefabId == -1)
        {
            Debug.LogError(string.Format("Couldn't unspawn poolable object {0} due to it not being set up correctly (prefabId is -1)", name));
            return;
        }
        // A repeated call, such as one made from an unspawn hook or from OnDisable, returns here
        // so the instance is never pushed onto the stack twice.
        if (m_Pooled)
        {
            return; //If this is a callback that has already been pooled, just sit tight, no need to repool the prefab.
        }

        PooledPrefab pooledPrefab = null;
        // After DestroyAll has removed the prefab's entry, no pool exists, so only a warning is
        // logged and the object stays active.
        if (s_poolableCache.TryGetValue(m_PrefabId, out pooledPrefab))
        {
            // Set before the hooks run, so an Unspawn from a hook or OnDisable returns at once.
            m_Pooled = true;

            // Hooks run in this order: OnUnspawn, the subscribers, and then OnSpawnReset, all
            // while the object is still active.
            OnUnspawn();
            if (m_OnUnspawn != null)
            {
                m_OnUnspawn.Invoke();
            }
            OnSpawnReset();

            // The instance is pushed last, so it becomes available for reuse only after the hooks
            // and OnDisable have finished.
            gameObject.SetActive(false);
            pooledPrefab.poolStack.Push(this);
        }
        else
        {
            Debug.LogWarning(string.Format("Couldn't unspawn poolable object {0} as the prefab couldn't be found in the cache", name));
        }
    }
    protected virtual void OnSpawnReset()
    {

    }

    protected virtual void OnSpawn()
    {

    }

    protected virtual void OnUnspawn()
    {

    }

    // -------------------------------------------------------------------------
    /// <summary>Pops an object from the pool and sets it to active, if no object 
    /// is available instantiate another.
    /// This one is without the expected type to cast result to. Use this when
    /// type is not directly available</summary>
    // -------------------------------------------------------------------------
    public static PoolComponent Spawn(int prefabId)
    {
        // Returns null for an id that has no pool; otherwise it spawns by way of the prefab's own
        // component.
        if (s_poolableCache.ContainsKey(prefabId))
        {
            return Spawn<PoolComponent>(s_poolableCache[prefabId].prefab.GetComponent<PoolComponent>());
        }
        else
        {
            return null;
        }
    }

    // -------------------------------------------------------------------------
    public static T Spawn<T>(T componentPrefab) where T : PoolComponent
    {
        if (componentPrefab == null)
        {
            Debug.LogWarning("[POOLCOMPONENT] Tried spawning a component but the prefab was null!");
            return null;
        }

        PoolComponent component = null;
        GameObject componentObject = null;

        // Passing a spawned instance works too, because its id points back to the source prefab. A
        // prefab that has never been pooled falls back to its own instance id, which is the key
        // PrePoolPrefab uses.
        int prefabId = componentPrefab.prefabId;
        if (prefabId == -1)
        {
            prefabId = componentPrefab.GetInstanceID();
        }
        

        if (!s_poolableCache.ContainsKey(prefabId))
        {
            // The first spawn of a prefab creates 16 idle instances and then takes one of them,
            // leaving 15 in the stack.
            PrePoolPrefab(componentPrefab, k_InitialPoolSize);
        }
       
        if (s_poolableCache[prefabId].poolStack.Count > 0)
        {
            // The pop happens in the loop's increment, which runs after the empty body. Popping
            // continues until a live component appears or the stack is empty, and Unity's null
            // check skips instances that were destroyed elsewhere.
            for ( ; 
                component == null && s_poolableCache[prefabId].poolStack.Count > 0; 
                component = s_poolableCache[prefabId].poolStack.Pop()) {};

            if (component != null)
            {
                componentObject = component.gameObject;
            }
        }

        // When the pool is empty, a new instance is made. It is added to poolCollection so
        // DestroyAll can reach it, and it is pushed only when it is later unspawned.
        if (component == null)
        {
            GameObject prefab = s_poolableCache[prefabId].prefab;
            componentObject = GameObject.Instantiate(prefab);
            component = componentObject.GetComponent(typeof(PoolComponent)) as PoolComponent;
            // Without this id, Unspawn on the new instance would log an error and never return it
            // to the pool.
            component.m_PrefabId = prefabId;
            s_poolableCache[prefabId].poolCollection.Add(component);
        }

        componentObject.SetActive(true);
        // The flag is cleared after activation, so an Unspawn called from OnEnable still returns
        // early.
        component.m_Pooled = false;

        component.OnSpawn();

        if (component.m_OnSpawn != null)
        {
            component.m_OnSpawn.Invoke();
        }

        // If the pooled component is not a T, the cast yields null even though the object has
        // already been activated.
        return component as T;
    }
    
    // -------------------------------------------------------------------------
    /// <summary>Fill the pool for the OBJECT_TYPE with instances and disable.</summary>
    // -------------------------------------------------------------------------
    public static void PrePoolPrefab<T>(T p_Prefab, int p_PoolSize = k_InitialPoolSize) where T : PoolComponent
    {
        // The cache is keyed by this prefab's own instance id, and nothing happens if a pool
        // already exists for that id.
        int prefabId = p_Prefab.GetInstanceID();
        
        if (!s_poolableCache.ContainsKey(prefabId))
        {
            p_Prefab.m_PrefabId = prefabId;

            s_poolableCache.Add(prefabId,
            new PooledPrefab()
            {
                prefab = p_Prefab.gameObject,
                poolStack = new Stack<PoolComponent>(p_PoolSize),
                poolCollection = new BetterList<PoolComponent>(p_PoolSize),
                
            });

            GameObject instance = null;

            // Each instance is marked as pooled and recorded in both the collection and the stack,
            // then deactivated. p_PoolSize only sets the starting capacity; Spawn grows the pool
            // later as needed.
            for (int iObj = 0; iObj < p_PoolSize; ++iObj)
            {
                instance = GameObject.Instantiate(p_Prefab.gameObject);
                PoolComponent component = instance.GetComponent(typeof(PoolComponent)) as PoolComponent;

                if (component != null)
                {
                    component.m_PrefabId = prefabId;
                    component.m_Pooled = true;

                    s_poolableCache[prefabId].poolCollection.Add(component);
                    s_poolableCache[prefabId].poolStack.Push(component);

                    instance.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Accepts either the prefab or any of its instances, looking the pool up by the stored id
    /// first and by the instance id second.
    /// </summary>
    public static void DestroyAll(PoolComponent component)
    {
        if (component == null)
        {
            return;
        }

        int prefabId = component.m_PrefabId;
        if (!s_poolableCache.ContainsKey(prefabId))
        {
            prefabId = component.GetInstanceID();
            if (!s_poolableCache.ContainsKey(prefabId))
            {
                return;
            }
        }

        BetterList<PoolComponent> componentPool = s_poolableCache[prefabId].poolCollection;
        int index = componentPool.size - 1;
        // Removes entries from the end so indices stay valid, and destroys active and idle
        // instances alike. The prefab itself is never in the list.
        while (componentPool.size > 0)
        {
            PoolComponent c = componentPool[index];
            if (c != null)
            {
                GameObject.Destroy(c.gameObject);
            }
            componentPool.RemoveAt(index--);
        }

        // Once the entry is removed, Unspawn on a surviving reference only warns, and the next
        // Spawn builds a fresh pool of 16.
        s_poolableCache.Remove(prefabId);
    }
}
