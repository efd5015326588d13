/*
 * A pooled object that keeps track of other pooled objects registered with it through
 * AddPoolObject. When the parent is unspawned, each child is returned to its own pool and the list
 * is emptied.
 */
using UnityEngine;

public class PoolParentComponent : PoolComponent
{
    public BetterList<PoolComponent> m_PooledObjects;

    // -------------------------------------------------------------------------
    protected virtual void Awake()
    {
        // Awake replaces whatever list was assigned before with an empty one of capacity 32.
        m_PooledObjects = new BetterList<PoolComponent>(32);
    }

    // -------------------------------------------------------------------------
    protected override void OnUnspawn() 
	{
        base.OnUnspawn();
        // Children are unspawned inside the parent's OnUnspawn, before the parent is deactivated
        // and pushed to its pool.
        ClearObjects();
	}

    // -------------------------------------------------------------------------
    public void AddPoolObject(PoolComponent p_PoolObject)
    {
        m_PooledObjects.Add(p_PoolObject);
    }

    // -------------------------------------------------------------------------
    public void ClearObjects()
    {
        for (int i = 0; i < m_PooledObjects.size; ++i)
        {
            if (m_PooledObjects[i] != null)
			{
                // A child that is already pooled returns at once, so an entry listed twice is
                // harmless.
                m_PooledObjects[i].Unspawn();
			}
        }
        // The list is cleared only after the loop, so every entry is visited first.
        m_PooledObjects.Clear();
    }
}
