/*
 * Drives one task row in the mini game UI. The row shows an icon and a "current/target" label, and
 * swaps the label for a completed sprite once the target is reached. AssignTask sets up the row
 * and starts it at zero, and UpdateCount then redraws the label only when the count changes.
 * desiredSize is measured once in Awake from the child widgets, and can be measured again by
 * calling CalculateDesiredSize.
 */
using UnityEngine;

public sealed class MiniGameTaskPanel : MonoBehaviour
{
    [SerializeField]
    private UISprite m_IconSprite;
    
    [SerializeField]
    private UILabel m_Label;
    
    [SerializeField]
    private UISprite m_CompletedSprite;

    private Vector2 m_DesiredSize = Vector2.zero;

    /// <summary>
    /// A value of -1 means no count has been shown yet, so the first UpdateCount(0, max) still
    /// writes the label. AssignTask resets it to -1 for the same reason.
    /// </summary>
    private int m_CurrentCount = -1;

    public Vector2 desiredSize { get { return m_DesiredSize; } }

    private void Awake()
    {
        CalculateDesiredSize();
    }

    public void CalculateDesiredSize()
    {
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        // Starting from one keeps each dimension at least 1, even when there are no widgets.
        Vector2 size = Vector2.one;

        for(int i = 0, iMax = widgets.Length; i < iMax; ++i)
        {
            var trans = widgets[i].transform;
            // A widget's extent is its relative size times its local scale, for example 0.5 at
            // scale 200 gives 100. Width and height keep their largest values separately, so they
            // may come from different widgets.
            float width = widgets[i].relativeSize.x * trans.localScale.x;
            float height = widgets[i].relativeSize.y * trans.localScale.y;

            if(width > size.x)
            {
                size.x = width;
            }

            if(height > size.y)
            {
                size.y = height;
            }
        }

        m_DesiredSize = size;
    }

    public void AssignTask(TrackingInfo p_Info, int p_TargetCount)
    {
        // A null info or a target of zero or less leaves the panel as it was.
        if(p_Info != null && p_TargetCount > 0)
        {
            m_IconSprite.spriteName = p_Info.m_SpriteName;
            m_Label.gameObject.SetActive(true);
            m_CompletedSprite.gameObject.SetActive(false);
            m_CurrentCount = -1;
            UpdateCount(0, p_TargetCount);


            TweenReset tweenReset = GetComponent(typeof(TweenReset)) as TweenReset;

            if(tweenReset != null)
                tweenReset.ResetTweens();
        }
    }

    public void UpdateCount(int p_Current, int p_Max)
    {
        if(p_Current != m_CurrentCount)
        {
            // At or past the target, for example 5/5, the label is hidden and the completed sprite
            // is shown instead.
            if(p_Current < p_Max)
            {
                m_Label.text = string.Format("{0}/{1}", p_Current, p_Max);
                m_CurrentCount = p_Current;

                TweenReset tweenReset = m_Label.GetComponent(typeof(TweenReset)) as TweenReset;

                if(tweenReset)
                    tweenReset.ResetTweens();
            }
            else
            {

                m_Label.gameObject.SetActive(false);
                m_CompletedSprite.gameObject.SetActive(true);
            }
        }
    }
}
