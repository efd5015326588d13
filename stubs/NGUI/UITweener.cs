// Replacement for NGUI's UITweener (2.x): moves a value from its start to its end over time; enabled while it plays.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public delegate void OnFinished(UITweener tween);

    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    /// <summary>When a Once tween ends: onFinished is called and callWhenFinished is sent to eventReceiver with the tween.</summary>
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;

    float mFactor;
    bool mForward = true;
    float mDelayLeft;
    bool mStarted;

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
            {
                return;
            }
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }
        float step = duration > 0f ? delta / duration : 1f;
        mFactor += mForward ? step : -step;
        if (style == Style.Loop)
        {
            mFactor -= (float)System.Math.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mForward = !mForward;
        }
        if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            OnUpdate(mFactor, true);
            enabled = false;
            if (onFinished != null)
            {
                onFinished(this);
            }
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            OnUpdate(mFactor, false);
        }
    }

    /// <summary>Plays forward (from start to end).</summary>
    public void Play() { Play(true); }

    /// <summary>Plays on from where it is, towards the end (forward) or back towards the start.</summary>
    public void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
    }

    /// <summary>Back to the beginning of its direction, with that value applied; it plays again from there once enabled.</summary>
    public void Reset() { Reset(false); }

    /// <summary>As Reset(), then plays in its direction when play is set.</summary>
    public void Reset(bool play)
    {
        mFactor = mForward ? 0f : 1f;
        mStarted = false;
        OnUpdate(mFactor, false);
        if (play)
        {
            Play(mForward);
        }
    }

    /// <summary>Applies the value at a factor from 0 (start) to 1 (end).</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);
}
