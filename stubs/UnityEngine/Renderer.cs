// Stand-in for UnityEngine.Renderer: nothing is drawn; it keeps its materials and a box the size of the missing art.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials;
        bool m_Instanced;

        public bool enabled { get; set; } = true;

        /// <summary>Host-set: the box of the missing mesh in the object's own units (a unit cube by default).</summary>
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The world box around localBounds placed, turned and scaled by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                return ColliderShape.Box(transform.TransformPoint(local.center), transform.rotation, Vector3.Scale(local.extents, transform.lossyScale)).bounds;
            }
        }

        /// <summary>The materials as set (one blank material until the host or the game sets them).</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])(m_Materials ?? (m_Materials = new[] { Material.Blank })).Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
        }

        public Material sharedMaterial
        {
            get { Material[] all = sharedMaterials; return all.Length > 0 ? all[0] : null; }
            set
            {
                Material[] all = sharedMaterials;
                if (all.Length == 0)
                {
                    all = new Material[1];
                }
                all[0] = value;
                sharedMaterials = all;
            }
        }

        /// <summary>This renderer's own copies, made on first use as Unity does; they are then also its shared materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Materials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        public Material material
        {
            get { Material[] all = materials; return all.Length > 0 ? all[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; }
        }
    }
}
