using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's touch input, on the main camera. Each finger on the screen is one C_TouchExtended
/// for as long as it is down. A touch that lifts close to where it began is a tap: the object that
/// the camera's ray hits there gets MESSAGE_OnTouch. While a finger is down its receivers get
/// MESSAGE_OnDrag with the touch each frame; when it lifts, MESSAGE_OnDragStop, and MESSAGE_OnSwipe
/// with its travel if it went far enough quickly enough. The receivers are this object, the object
/// the touch began on and m_MessageReceivers. World touch listeners hear of every touch and the
/// collider under it.
/// </summary>
public class MobileInput : MonoBehaviour
{
    public class C_TouchExtended
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 startPosition;
        public float startTime;
        /// <summary>
        /// Mean movement per frame over the last frames, as a fraction of the screen's size.
        /// </summary>
        public Vector3 averageDeltaPosition;
        /// <summary>
        /// The object under the touch when it began.
        /// </summary>
        public GameObject startObject;

        public Queue<Vector3> m_Deltas = new Queue<Vector3>();
    }

    /// <summary>
    /// Distances are fractions of the screen's height.
    /// </summary>
    public float m_TapMaxDistance = 0.03f;
    public float m_SwipeMinDistance = 0.1f;
    public float m_SwipeMaxTime = 0.5f;
    public int m_AverageFrames = 3;
    public float m_RayLength = 1000.0f;
    public List<GameObject> m_MessageReceivers = new List<GameObject>();

    private Camera m_Camera;
    private CameraTargetController m_CameraTargetController;
    private Dictionary<int, C_TouchExtended> m_Touches = new Dictionary<int, C_TouchExtended>();
    private List<int> m_ClearedFingers = new List<int>();
    private List<IWorldTouchListener> m_WorldTouchListeners = new List<IWorldTouchListener>();

    void Awake()
    {
        m_Camera = GetComponent<Camera>();
        m_CameraTargetController = GetComponent<CameraTargetController>();
    }

    public void AddWorldTouchListener(IWorldTouchListener p_Listener)
    {
        if (!m_WorldTouchListeners.Contains(p_Listener))
        {
            m_WorldTouchListeners.Add(p_Listener);
        }
    }

    public void RemoveWorldTouchListener(IWorldTouchListener p_Listener)
    {
        m_WorldTouchListeners.Remove(p_Listener);
    }

    /// <summary>
    /// Drops the touches in progress, so a finger held through a camera move gives no tap, drag or
    /// swipe on the new view.
    /// </summary>
    public void ClearVisualTouches()
    {
        foreach (C_TouchExtended touch in m_Touches.Values)
        {
            touch.phase = TouchPhase.Canceled;
            m_ClearedFingers.Add(touch.fingerId);
        }
        m_Touches.Clear();
    }

    void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            bool lifted = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            if (touch.phase == TouchPhase.Began)
            {
                m_ClearedFingers.Remove(touch.fingerId);
                m_Touches[touch.fingerId] = new C_TouchExtended { fingerId = touch.fingerId, startPosition = touch.position, startTime = Time.realtimeSinceStartup };
            }
            else if (m_ClearedFingers.Contains(touch.fingerId))
            {
                if (lifted)
                {
                    m_ClearedFingers.Remove(touch.fingerId);
                }
                continue;
            }

            C_TouchExtended exTouch;
            if (!m_Touches.TryGetValue(touch.fingerId, out exTouch))
            {
                continue;
            }
            UpdateTouch(exTouch, touch);

            Collider collider = Raycast(exTouch.position);
            if (touch.phase == TouchPhase.Began && collider != null)
            {
                exTouch.startObject = collider.gameObject;
            }
            foreach (IWorldTouchListener listener in m_WorldTouchListeners.ToArray())
            {
                listener.OnWorldTouch(exTouch, collider);
            }

            Send("MESSAGE_OnDrag", exTouch, exTouch);
            if (lifted)
            {
                m_Touches.Remove(touch.fingerId);
                Send("MESSAGE_OnDragStop", exTouch, exTouch);
                if (touch.phase == TouchPhase.Ended)
                {
                    OnTouchEnded(exTouch, collider);
                }
            }
        }
    }

    private void UpdateTouch(C_TouchExtended p_ExTouch, Touch p_Touch)
    {
        p_ExTouch.phase = p_Touch.phase;
        p_ExTouch.position = p_Touch.position;
        p_ExTouch.m_Deltas.Enqueue(new Vector3(p_Touch.deltaPosition.x / Screen.width, p_Touch.deltaPosition.y / Screen.height, 0.0f));
        while (p_ExTouch.m_Deltas.Count > m_AverageFrames)
        {
            p_ExTouch.m_Deltas.Dequeue();
        }
        Vector3 sum = Vector3.zero;
        foreach (Vector3 delta in p_ExTouch.m_Deltas)
        {
            sum += delta;
        }
        p_ExTouch.averageDeltaPosition = sum / p_ExTouch.m_Deltas.Count;
    }

    private void OnTouchEnded(C_TouchExtended p_ExTouch, Collider p_Collider)
    {
        Vector2 travel = p_ExTouch.position - p_ExTouch.startPosition;
        if (travel.magnitude <= m_TapMaxDistance * Screen.height)
        {
            if (p_Collider != null)
            {
                p_Collider.gameObject.SendMessage("MESSAGE_OnTouch", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (travel.magnitude >= m_SwipeMinDistance * Screen.height &&
                 Time.realtimeSinceStartup - p_ExTouch.startTime <= m_SwipeMaxTime)
        {
            Send("MESSAGE_OnSwipe", travel, p_ExTouch);
        }
    }

    /// <summary>
    /// The collider under a screen point, on the layers the camera's current target lets be touched.
    /// </summary>
    private Collider Raycast(Vector2 p_Position)
    {
        if (m_Camera == null)
        {
            return null;
        }
        int layers = m_CameraTargetController != null ? (int)m_CameraTargetController.TouchableLayers : ~0;
        RaycastHit hit;
        return Physics.Raycast(m_Camera.ScreenPointToRay(p_Position), out hit, m_RayLength, layers) ? hit.collider : null;
    }

    private void Send(string p_Message, object p_Value, C_TouchExtended p_ExTouch)
    {
        List<GameObject> receivers = new List<GameObject>();
        receivers.Add(gameObject);
        receivers.Add(p_ExTouch.startObject);
        receivers.AddRange(m_MessageReceivers);
        for (int i = 0; i < receivers.Count; ++i)
        {
            if (receivers[i] != null && receivers[i].activeInHierarchy && receivers.IndexOf(receivers[i]) == i)
            {
                receivers[i].SendMessage(p_Message, p_Value, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
