/*
 * Shakes an object by evaluating X, Y and Z animation curves and adding the result as a positional
 * offset through TransformOffset each LateUpdate. Shake entries collect in m_Infos; all are
 * sampled at one shared play timer, blended into a single vector and scaled by Intensity. A
 * non-looping entry past its end counts as finished and, unless marked to stay, is removed. Once
 * every entry is finished or skipped, playback stops and the timer rewinds. The static Play
 * overloads let callers start a shake on any object.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class Shake : MonoBehaviour
{
    [System.Serializable]
    public class C_ShakeInfo
    {
        /// <summary>
        /// A looping entry wraps its time and never counts as finished.
        /// </summary>
        public bool                     m_Looping = false;
        /// <summary>
        /// Each default curve is flat at zero from time 0 to 1, giving a one-second entry with no
        /// movement.
        /// </summary>
        public AnimationCurve           m_XCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);
        public AnimationCurve           m_YCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);
        public AnimationCurve           m_ZCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);

        /// <summary>
        /// An entry with this set is dropped from m_Infos once played; Start clears it for the
        /// default shake so that entry is kept.
        /// </summary>
        [HideInInspector]
        public bool                     m_RemoveAfterPlay = true;

    }

    public bool                         m_PlayOnStart = false;
    public bool                         m_PlayOnEnable = false;
    public bool                         m_ResetOnEnable = false;

    public C_ShakeInfo                  m_DefaultShake = new C_ShakeInfo();

    private bool                        m_bPlaying = false;
    private float                       m_PlayTimer = 0.0f;

    /// <summary>
    /// Entries in play; added entries stay here until they finish and are removed.
    /// </summary>
    private List<C_ShakeInfo>           m_Infos = new List<C_ShakeInfo>();

    private TransformOffset             m_TransOffset = null;
    private float                       m_Intensity = 1.0f;

    private bool                        m_bStarted = false;
    private bool                        m_bPlayDefault = false;

    // -----------------------------
    // Static

    public static void Play(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // This overload never adds the component, so an object without Shake is left alone; it
        // plays with the default shake included.
        Shake s = go.GetComponent(typeof(Shake)) as Shake;

        if (s != null)
        {
            s.Play(true);
        }
    }

    /// <summary>
    /// Unlike the single-object overload, adds a Shake when the object lacks one before queuing the
    /// entry.
    /// </summary>
    public static void Play(GameObject go, C_ShakeInfo info, bool bIncludeDefault = false)
    {
        if (go == null)
        {
            return;
        }

        Shake shake = go.GetComponent(typeof(Shake)) as Shake;

        if (shake == null)
        {
            shake = go.AddComponent<Shake>();
        }

        shake.Play(info, bIncludeDefault);
    }

    public static void Play(GameObject go, C_ShakeInfo[] info, bool bIncludeDefault = false)
    {
        if (go == null)
        {
            return;
        }

        Shake shake = go.GetComponent(typeof(Shake)) as Shake;

        if (shake == null)
        {
            shake = go.AddComponent<Shake>();
        }

        shake.Play(info, bIncludeDefault);
    }

    // -----------------------------
    // Unity specific

    void Start()
    {
        // OnEnable runs before Start and calls Start itself; the flag stops the default shake from
        // being added twice.
        if (m_bStarted)
        {
            return;
        }

        m_DefaultShake.m_RemoveAfterPlay = false;
        m_Infos.Add(m_DefaultShake);

        if (m_PlayOnStart)
        {
            Play(false);
        }

        m_TransOffset = TransformOffset.GetComponentFrom(gameObject);

        m_bStarted = true;
    }

    void OnEnable()
    {
        if (!m_bStarted)
        { 
            Start();
        }

        if (m_ResetOnEnable)
        {
            Reset();
        }

        if (m_PlayOnEnable)
        {
            Play(false);
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // The offset component is fetched in Start, so nothing moves before Start has run or while
        // playback is paused.
        if (m_TransOffset == null ||
            !enabled ||
            !m_bPlaying)
        {
            return;
        }

        // The shake is sampled before the timer advances, so the first playing frame reads the
        // curves at time 0.
        m_TransOffset.AddPositionalOffset(GetShake() * m_Intensity);

        m_PlayTimer += Time.deltaTime;
    }


    // -----------------------------
    // External

    public float Intensity
    {
        get { return m_Intensity; }
        set { m_Intensity = value; }
    }

    public void Play(C_ShakeInfo info, bool bIncludeDefault = false)
    {
        if (info == null)
        {
            return;
        }

        // The new entry joins at the current timer value, since all entries share m_PlayTimer;
        // call Reset first to play it from its start.
        m_Infos.Add(info);

        Play(bIncludeDefault);
    }

    public void Play(C_ShakeInfo[] info, bool bIncludeDefault = false)
    {
        if (info == null)
        {
            return;
        }

        m_Infos.AddRange(info);

        Play(bIncludeDefault);
    }

    /// <summary>
    /// Only sets flags; the default argument of true means a bare Play includes the default shake.
    /// </summary>
    public void Play(bool bIncludeDefault = true)
    {
        m_bPlaying = true;
        m_bPlayDefault = bIncludeDefault;
    }

    public void Pause()
    {
        m_bPlaying = false;
    }

    /// <summary>
    /// Rewinds the shared timer without touching playback or the entry list.
    /// </summary>
    public void Reset()
    {
        m_PlayTimer = 0.0f;
    }

    public void Stop()
    {
        Pause();
        Reset();
    }

    /// <summary>
    /// Removes the first matching entry; the default shake can be removed this way too.
    /// </summary>
    public void Remove(C_ShakeInfo p_Info)
    {
        m_Infos.Remove(p_Info);
    }

    // -----------------------------
    // Internal
    Vector3 GetShake(bool bRemoveFinishedInfos = true)
    {
        Vector3 res = Vector3.zero;

        float curveTime = 0.0f;

        List<C_ShakeInfo> haveBeenPlayedList = new List<C_ShakeInfo>();

        bool bFirst = true;
        Vector3 curValue = Vector3.zero;

        int completedCount = 0;

        for (int i = 0; i < m_Infos.Count; ++i )
        {
            var info = m_Infos[i];

            // A skipped default counts as completed, so it does not keep playback alive.
            if (!m_bPlayDefault && 
                info == m_DefaultShake)
            {
                ++completedCount;
                continue;
            }

            // An entry's length is the latest final-key time across its three curves: keys ending
            // at 0.5, 1.2 and 0.8 give 1.2.
            float len = Mathf.Max(info.m_XCurve[info.m_XCurve.length-1].time, info.m_YCurve[info.m_YCurve.length - 1].time, info.m_ZCurve[info.m_ZCurve.length - 1].time);
            curveTime = m_PlayTimer;
            if (info.m_Looping)
            {
                if (curveTime > len)
                {
                    // Wraps the time: timer 2.5 with length 1.2 reads the curves at 0.1.
                    curveTime %= len;
                }
            }
            else
            {
                if (curveTime > len)
                {
                    if (info.m_RemoveAfterPlay)
                    {
                        // Removal waits until after the loop so the indices stay valid.
                        haveBeenPlayedList.Add(info);
                    }

                    ++completedCount;

                    continue;
                }
            }

            curValue.x = info.m_XCurve.Evaluate(curveTime);
            curValue.y = info.m_YCurve.Evaluate(curveTime);
            curValue.z = info.m_ZCurve.Evaluate(curveTime);

            // Each new value is averaged with the running result, so later entries weigh more:
            // values a, b and c give a/4 + b/4 + c/2.
            res = bFirst ? curValue : Vector3.Lerp(res, curValue, 0.5f);

            bFirst = false;
        }

        int infoCount = m_Infos.Count;

        if (bRemoveFinishedInfos)
        {
            for (int i = 0; i < haveBeenPlayedList.Count; ++i)
            {
                m_Infos.Remove(haveBeenPlayedList[i]);
            }
        }

        // Counted before removals, so this holds only once every entry finished or was skipped.
        if (completedCount == infoCount)
        {
            // Stop pauses and rewinds the timer, so the next Play starts every remaining entry
            // from time 0.
            Stop();
        }

        // When every entry has finished, res stays zero, so that frame adds no offset.
        return res;
    }
}
