/*
 * Plays a list of pop-up panels one after another, each for its own m_Duration. Initiate, or a
 * click while idle, queues the camera target, switches the GUI group and shows the first panel.
 * Update advances on accumulated time and hides each finished panel unless the next one lingers
 * it. After the last panel it hides them all and runs OnFinish. Start calls Terminate, so every
 * panel begins hidden.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PopUpPanelSequence : MonoBehaviour
{
    #region Public Variables

    public List<PopUpPanel> m_Items = new List<PopUpPanel>();
    public string m_GUIGroup;
    public string m_GUIGroupOnFinish;
    public InspectableObjectInfo m_InspectableObjectOnFinish = null;

    public CameraTarget m_Target = null;
    public CameraTarget m_TargetOnFinish = null;

    #endregion Public Variables
  
    #region Private Variables

    /// <summary>
    /// Time spent in the current panel; any overflow past a duration carries into the next panel.
    /// </summary>
    private float m_Time = 0;
    private bool m_Active = false;
    private int m_CurrentItem = 0;
    /// <summary>
    /// Returned by Finished: true after each Terminate, including the one in Start, and false once
    /// Initiate shows the first panel.
    /// </summary>
    private bool m_Finished = false;
    #endregion Private Variables


    #region Private Methods


    void Start()
    {
        Terminate();
    }

    public PopUpPanel CurrentItem
    {
        get
        {
            // Null past the end of the list or for a null or destroyed entry; Update treats null
            // as the end after advancing.
            if (m_CurrentItem >= m_Items.Count)
            {
                return null;
            }
            if (!m_Items[m_CurrentItem])
            {
                return null;
            }
            return m_Items[m_CurrentItem];
        }
    }

    void Update()
    {
        if (!m_Active)
        {
            return;
        }

        if (!CurrentItem)
        {
            Debug.LogError("PopUpPanelSequence : Update : '" + name + "' : m_Items[" + m_CurrentItem + "] == null!");
            return;
        }


        // Advances at most one panel per frame: with 1-second panels and m_Time at 2.5, one frame
        // moves to the second panel and keeps 1.5.
        if (m_Time >= CurrentItem.m_Duration)
        {
            m_Time -= CurrentItem.m_Duration;

            bool setItemInactive = true;
            if (m_CurrentItem + 1 < m_Items.Count)
            {
                PopUpPanel nextPopUp = m_Items[m_CurrentItem + 1];
                // The current panel stays visible when the next panel lists its first child sprite
                // as a linger sprite.
                if (nextPopUp != null && nextPopUp.HasLingerSprite(CurrentItem.GetComponentInChildren<UISprite>()))
                {
                    setItemInactive = false;
                }
            }

            if (setItemInactive)
            {
                SetActive(CurrentItem, false);
            }


            m_CurrentItem++;
        }

        // Terminate clears m_Active, so OnFinish runs once per playthrough.
        if (!CurrentItem)
        {
            Terminate();
            OnFinish();
        }
        else
        {
            SetActive(CurrentItem, true);
        }

        m_Time += Time.deltaTime;
    }

    private void OnFinish()
    {
        // The finish group is set first, and the inspectable object's own group, or the chase
        // group, replaces it when that object activates on touch.
        GUIController.SwitchToGroup(m_GUIGroupOnFinish);

        if (m_InspectableObjectOnFinish != null && m_InspectableObjectOnFinish.m_SetActiveOnTouch)
        {
            var setGUIandCam = m_InspectableObjectOnFinish.GetComponent<OTS_SetGUIGroupAndCameraTarget>();

            //Handle the situation where this inspectable is being triggered during a Chase Event
            if (setGUIandCam != null) 
            {
                GUIController.SwitchToGroup(setGUIandCam.m_GroupName);
            }
            else
            {
                GUIController.SwitchToGroup("InspectGameObjectChase");
            }
            
            m_InspectableObjectOnFinish.SetActive();
        }

        if (m_TargetOnFinish)
        {
            var camTargController = Camera.main.GetComponent<CameraTargetController>();
            if (camTargController != null)
            {
                camTargController.QueueTarget(m_TargetOnFinish, CameraTargetController.ETransitionType.ETT_Lerp, null, null, false);
            }

        }
    }

    public void Initiate()
    {
        if (m_Target)
        {
            var camTargController = Camera.main.GetComponent<CameraTargetController>();
            if (camTargController != null)
            {
                camTargController.QueueTarget(m_Target, CameraTargetController.ETransitionType.ETT_Lerp, null, null, false);
            }
        }

        GUIController.SwitchToGroup(m_GUIGroup);

        // With no items, the camera and GUI group have already changed but the sequence never
        // starts.
        if (m_Items.Count == 0)
        {
            Debug.LogError("PopUpPanelSequence '" + name + "' has no items!");
            return;
        }

        m_CurrentItem = 0;
        m_Time = 0;
        m_Active = true;

        // Returns with m_Active already set and m_Finished unchanged.
        if (!CurrentItem)
        {
            Debug.LogError("PopUpPanelSequence '" + name + "' : m_Items[" + m_CurrentItem + "] == null!");
            return;
        }

        SetActive(CurrentItem, true);

        m_Finished = false;
        GameState.Paused = false;
    }
   
    private void Terminate()
    {
        m_Finished = true;
        m_Active = false;
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (!m_Items[i])
            {
                Debug.LogError("PopUpPanelSequence '" + name + "' : m_Items[" + i + "] == null!");
            }
                // SetActive ignores null entries, so the loop continues after logging.
                SetActive(m_Items[i], false);
        }
    }

    
    private void SetActive(PopUpPanel p_Item,bool p_Active)
    {
        if (!p_Item)
        {
            return;
        }

        p_Item.SetActive(p_Active);
    }

    public bool Finished()
    {
        return m_Finished;
    }

    public void OnClick()
    {
        // Clicks while a sequence is running are ignored.
        if (!m_Active)
        {
            Initiate();
        }
    }

    #endregion Private Methods
}
