// Stand-in for UnityEngine.Camera: real projection on the host's Screen; each frame it "renders" by sending OnPreRender/OnPostRender.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        /// <summary>The viewport rectangle, in parts of the screen (or target texture).</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool hdr { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The camera being rendered (during OnPreRender/OnPostRender), else null.</summary>
        public static Camera current { get; private set; }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.SceneObjects)
                {
                    if (go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera cam && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>The viewport in pixels of the screen, or of the target texture.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return Rect.MinMaxRect(Mathf.Clamp01(r.xMin) * w, Mathf.Clamp01(r.yMin) * h, Mathf.Clamp01(r.xMax) * w, Mathf.Clamp01(r.yMax) * h);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        /// <summary>
        /// Read-only here, always derived from the pixel rectangle. Unity's aspect can also be set,
        /// and then overrides the screen ratio until ResetAspect is called.
        /// </summary>
        public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        /// <summary>Half the view's height and width at one unit of depth (perspective) or in units (orthographic).</summary>
        Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(orthographic ? 1f : local.z);
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>A ray from the near plane through the viewport point, as Unity's.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>Takes the other camera's settings, transform and layer, as Unity.</summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            rect = other.rect;
            hdr = other.hdr;
            renderingPath = other.renderingPath;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>Renders now: OnPreRender, then OnPostRender to the enabled scripts on its object; nothing is drawn.</summary>
        public void Render()
        {
            Camera previous = current;
            current = this;
            // Only these two messages are sent. Unity also sends OnPreCull before them, and
            // OnRenderObject and OnRenderImage while rendering.
            foreach (string message in new[] { "OnPreRender", "OnPostRender" })
            {
                foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (mb.m_OnEnableCalled && !mb.m_Destroyed && Messages.Has(mb.GetType(), message))
                    {
                        Messages.Lifecycle(mb, message);
                    }
                }
            }
            current = previous;
        }

        /// <summary>The frame's rendering: each enabled camera on an active object, by depth.</summary>
        internal static void RenderAll()
        {
            var cameras = new List<Camera>();
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                foreach (Camera cam in go.GetComponents<Camera>())
                {
                    if (cam.isActiveAndEnabled)
                    {
                        cameras.Add(cam);
                    }
                }
            }
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera cam in cameras)
            {
                if (cam.isActiveAndEnabled)
                {
                    cam.Render();
                }
            }
        }
    }
}
