using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parent component for Pool game. Has the added functionality of containing a spawn point grid,
/// allowing collectables to roam/move around the area
/// </summary>
public sealed class PoolTreasureGround : PoolParentComponent
{
    /// <summary>
    /// Stored bounds <para/>
    /// We can store this instead of testing the value every frame(as we are moving the camera, not this object)
    /// </summary>
    [HideInInspector] public Bounds m_Bounds = new Bounds();
    /// <summary>
    /// If is this is set, the renderers bounds will become this objects m_Bounds <para/>
    /// otherwise it considers all the renderers in the object
    /// </summary>
    [SerializeField, Tooltip("Is this is set, the renderers bounds will become this objects m_Bounds" +
        "\notherwise it considers all the renderers in the object")]
    private MeshRenderer m_GroundChild;

    /// <summary>
    /// An array of spawn points where the final target for a collectable will be from <para/>
    /// </summary>
    [SerializeField]
    private ObjectSpawnPoint[] m_SpawnPoints;
    /// <summary>
    /// The indices of spawn points that have objects in them
    /// </summary>
    private HashSet<int> m_OccupiedSlots;

    [System.Serializable]
    public sealed class ObjectSpawnPoint
    {
        /// <summary>
        /// Represents a spawn area for the ground pieces <para/>
        /// An object will spawn here and only move between the m_RunPoints defined
        /// </summary>
        public Transform m_Transform;
        /// <summary>
        /// The spawn type of this object spawn point
        /// </summary>
        public SpawnType m_SpawnType;
        /// <summary>
        /// An array of positions that the collectable will run(walk) to from this spawn point
        /// These are like the sub-directory points that the object will run to
        /// </summary>
        public Transform[] m_RunPoints;
    }

    /// <summary>
    /// How many spare places do we have left on the ground?
    /// </summary>
    public int spareSlotCount
    {
        get
        {
            // Slots counted as occupied never exceed the spawn point count, because an index is
            // only added after FindEmptySlotIdx picks a free one, so the result stays between zero
            // and the array length.
            return m_SpawnPoints.Length - m_OccupiedSlots.Count;
        }
    }


    protected sealed override void Awake()
    {
        base.Awake();
        // Created here rather than at declaration so OnDrawGizmos can tell from a null set that
        // Awake has not run yet.
        m_OccupiedSlots = new HashSet<int>();
    }

    private void Update()
    {
        PoolTreasureCollectable collectable = null;
        for (int i = 0; i < m_PooledObjects.size; i++)
        {
            collectable = m_PooledObjects[i] as PoolTreasureCollectable;
            if (collectable != null && collectable.canReceiveTarget)
            {
                // Each eligible collectable gets a 0.1% chance per frame to wander, so at 60
                // frames a second a roamer moves on average about every 17 seconds, and the rate
                // depends on frame rate.
                if (Random.value < 0.001f)
                {
                    FindNewPosition(i);
                }
            }
        }
    }

    protected sealed override void OnUnspawn()
    {
        base.OnUnspawn();
        // Slot bookkeeping is dropped with the ground so a reused piece starts with every spawn
        // point free.
        m_OccupiedSlots.Clear();
    }

    /// <summary>
    /// Creates a new set of collectables and initializes them ready for spawn
    /// </summary>
    /// <param name="p_ToSpawn">The number of collectables required</param>
    public void CreateCollectables(PoolTreasureEnvironment environment, PoolTreasureHuntMain p_MiniGame, int p_ToSpawn)
    {
        // Asking for more than there are spawn points would only produce collectables that are
        // spawned and immediately unspawned, so the count is capped; a negative request spawns
        // nothing.
        int toSpawn = Mathf.Clamp(p_ToSpawn, 0, m_SpawnPoints.Length);
        float time = p_MiniGame.GameInfo.TimePlayed;
        for (int i = 0; i < toSpawn; i++)
        {
            PoolTreasureCollectable collectable = PoolComponent.Spawn<TreasureHuntCollectable>(
                environment.GetRandomCollectable(time, SpawnType.Any)) as PoolTreasureCollectable;
            // A failed placement unspawns the collectable inside AddCollectable, so nothing leaks
            // when slots run out.
            AddCollectable(collectable, p_MiniGame);
        }
    }

    /// <summary>
    /// Add a new collectable to the ground
    /// </summary>
    /// <returns>If we have space on the ground for the Collectable</returns>
    public bool AddCollectable(PoolTreasureCollectable p_Collectable, PoolTreasureHuntMain p_MiniGame)
    {
        // A failed spawn or cast gives null: there is nothing to place or return to the pool.
        if (p_Collectable == null)
        {
            Debug.Log("Failed to spawn collectable - skipping to avoid crash!");
            return false;
        }

        // The slot is reserved before the collectable is positioned so the next call cannot choose
        // the same index.
        int idx = FindEmptySlotIdx(p_Collectable.spawnType);
        if (idx >= 0)
        {
            m_OccupiedSlots.Add(idx);
            ObjectSpawnPoint spawn = m_SpawnPoints[idx];
            p_Collectable.targetSpawnPointIdx = idx;
            AddCollectable(p_Collectable, spawn, p_MiniGame);
            return true;
        }
        // The caller gave this collectable to the ground, so on failure it is returned to the pool
        // here and the caller must not use it again.
        p_Collectable.Unspawn();
        return false;
    }

    /// <summary>
    /// Add a new collectable to the ground
    /// </summary>
    private void AddCollectable(PoolTreasureCollectable p_Collectable, ObjectSpawnPoint p_SpawnPoint,
        PoolTreasureHuntMain p_MiniGame)
    {
        if (p_Collectable != null)
        {
            p_Collectable.transform.position = p_SpawnPoint.m_Transform.position;
            p_Collectable.transform.rotation = p_SpawnPoint.m_Transform.rotation;
            p_MiniGame.AddCollectable(p_Collectable);
            AddPoolObject(p_Collectable);
        }
        else
        {
            Debug.Log("Failed to spawn collectable - skipping to avoid crash!");
        }
    }

    public void RemoveCollectable(PoolTreasureCollectable p_Collectable)
    {
        for (int i = 0; i < m_PooledObjects.size; i++)
        {
            if (m_PooledObjects[i] != p_Collectable)
            {
                continue;
            }
            // Only the slot is freed; the collectable stays in m_PooledObjects, so it is still
            // cleared when the ground unspawns.
            m_OccupiedSlots.Remove(p_Collectable.targetSpawnPointIdx);

            return;
        }
    }

    /// <summary>
    /// Finds a new position on this ground for the given collectable to run(walk) to
    /// </summary>
    /// <param name="p_CollectableIdx">The collectable idx as defined in m_PooledObjects</param>
    public void FindNewPosition(int p_CollectableIdx)
    {
        if (p_CollectableIdx > -1)
        {
            PoolTreasureCollectable collectable = m_PooledObjects[p_CollectableIdx] as PoolTreasureCollectable;
            // The ground that does not hold this collectable returns before here, because callers
            // look it up by reference in m_PooledObjects first.
            int currentSpawn = collectable.targetSpawnPointIdx;
            ObjectSpawnPoint spawn = m_SpawnPoints[currentSpawn];

            int pointCount = spawn.m_RunPoints.Length;
            if (pointCount == 0)
            {
                return;
            }

            //get random position from list of points
            int idx = Random.Range(0, pointCount);
            Transform runPoint = spawn.m_RunPoints[idx];
            // Returns -1 when the run point is not also listed as a spawn point; -1 is never in
            // the occupied set, so such a point is accepted and indexed below.
            int spawnIdx = FindSpawnPointIdx(runPoint);
            //make sure we don't spawn in a spot that's already been taken
            if (m_OccupiedSlots.Contains(spawnIdx))
            {
                //collectable will stay in its current spawn if it can't move
                spawnIdx = -1;
                // Falls back to a linear scan of the same run points, so the first free one in
                // array order wins once the random pick is taken.
                for (int i = 0; i < pointCount; i++)
                {
                    int candidateIdx = FindSpawnPointIdx(spawn, i);
                    if (!m_OccupiedSlots.Contains(candidateIdx))
                    {
                        spawnIdx = candidateIdx;
                        break;
                    }
                }
            }
            
            if(spawnIdx == -1)
            {
                return;
            }
            // The old slot is released before the new one is claimed; the order matters when the
            // target equals the current slot, which stays occupied.
            m_OccupiedSlots.Remove(collectable.targetSpawnPointIdx);
            Transform finalDestination = m_SpawnPoints[spawnIdx].m_Transform;
            // Only InOpen destinations pass true, so Any and UnderCover targets are treated alike
            // here.
            collectable.GiveNewTarget(spawnIdx, m_SpawnPoints[spawnIdx].m_SpawnType == SpawnType.InOpen, finalDestination);
            m_OccupiedSlots.Add(collectable.targetSpawnPointIdx);
        }
    }


    /// <summary>
    /// See other FindNewPosition function
    /// </summary>
    public void FindNewPosition(PoolTreasureCollectable p_Collectable)
    {
        for (int i = 0; i < m_PooledObjects.size; i++)
        {
            if (m_PooledObjects[i] != p_Collectable)
            {
                continue;
            }
            FindNewPosition(i);
            break;
        }
    }

    private int FindSpawnPointIdx(ObjectSpawnPoint p_Spawn, int p_TransIdx)
    {
        return FindSpawnPointIdx(p_Spawn.m_RunPoints[p_TransIdx]);
    }
    private int FindSpawnPointIdx(Transform p_Transform)
    {
        for (int i = 0; i < m_SpawnPoints.Length; i++)
        {
            if (m_SpawnPoints[i].m_Transform == p_Transform)
            {
                return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// Finds an idx of an empty ground, or returns -1
    /// </summary>
    /// <param name="p_SpawnType">The type of spawn to search for</param>
    private int FindEmptySlotIdx(SpawnType p_SpawnType = SpawnType.Any)
    {
        if (spareSlotCount > 0)
        {
            int spawnPointCount = m_SpawnPoints.Length;
            // Gathers every matching free slot first so the choice below is uniform rather than
            // biased to low indices.
            BetterList<int> emptySlots = new BetterList<int>(spawnPointCount);

            for (int i = 0; i < spawnPointCount; i++)
            {
                if(m_OccupiedSlots.Contains(i))
                {
                    continue;
                }

                var spawnPoint = m_SpawnPoints[i];
                // A request for Any accepts every slot type, but a slot marked Any only matches a
                // request for Any or itself.
                if(spawnPoint.m_SpawnType == p_SpawnType || p_SpawnType == SpawnType.Any)
                {
                    emptySlots.Add(i);
                }
            }

            if(emptySlots.size > 0)
            {
                return emptySlots[Random.Range(0, emptySlots.size)];
            }
        }
        return -1;
    }

    public void FinalizeBounds()
    {
        if (m_GroundChild)
        {
            // A chosen ground child decides the bounds alone and skips the vertical expansion
            // applied below.
            m_Bounds = m_GroundChild.bounds;
            return;
        }

        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        // With no renderers the previous bounds are kept, which for a fresh piece is a zero-size
        // box at the origin.
        if (renderers.Length == 0)
        {
            return;
        }

        m_Bounds = renderers[0].bounds;
        for (int i = 1, amount = renderers.Length; i < amount; i++)
        {
            m_Bounds.Encapsulate(renderers[i].bounds);
        }
        // Grows the box by half a unit above and below so a point at a flat mesh's height still
        // falls inside it.
        m_Bounds.Expand(Vector3.up);
    }

    private void OnDrawGizmos()
    {
        if (m_SpawnPoints != null && m_OccupiedSlots != null)
        {
            for (int i = 0; i < m_SpawnPoints.Length; i++)
            {
                if (m_OccupiedSlots.Contains(i))
                {
                    Gizmos.DrawCube(m_SpawnPoints[i].m_Transform.position, Vector3.one * 0.25f);
                }
            }
        }
    }


    /// <summary>
    /// The different area's a collectable can be generated in
    /// </summary>
    public enum SpawnType
    {
        Any,
        /// <summary>
        /// Under coral
        /// </summary>
        UnderCover,
        /// <summary>
        /// Generally have a look around the area
        /// </summary>
        InOpen,
    }
}
