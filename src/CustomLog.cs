/*
 * Gates plain logging behind a flag and collects timestamped animation messages in a list capped
 * at MAX_ANIM_MESSAGES. A pending counter tracks how many messages have arrived since a reader
 * last took them. GetPendingAnimMessages returns only those new entries. Expanded state names are
 * kept in a separate list for toggling.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomLog : SingletonClass<CustomLog> {
    public bool m_LogEnabled;
    public bool m_AnimLogEnabled = true;

    public const int MAX_ANIM_MESSAGES = 128;

    public struct sAnimMessage
    {
        public string messageString;
        public Color  messageColor;
    }

    /// <summary>
    /// Newest entries go at the end, and the oldest are removed once the count passes the cap.
    /// </summary>
    private List<sAnimMessage> m_AnimMessages = new List<sAnimMessage>();

    /// <summary>
    /// Counts entries added since the last read; it can become larger than the list when unread
    /// entries are removed by the cap.
    /// </summary>
    private int m_PendingAnimMessagesCount = 0;

    private List<string> m_ExpandedStates = new List<string>();

    void Start () {
    
    }
	
    void Update () {
    
    }

    public static void Log(string inMessage)
    {
        if (Instance != null && Instance.m_LogEnabled)
        {
            Debug.Log(inMessage);
        }
    }

    public static void Warn(string inMessage)
    {
        if (Instance != null && Instance.m_LogEnabled)
        {
            Debug.LogWarning(inMessage);
        }
    }

    /// <summary>
    /// Add a log message into the list for animation logging
    /// </summary>
    /// <param name="inMessage">message to save</param>
    /// <param name="inColor">color of message</param>
    public static void LogAnim(string inMessage, Color? inColor = null)
    {
        if(Instance != null && Instance.m_AnimLogEnabled)
        {
            sAnimMessage msg;
            // Time is prefixed with two decimals, so 3.14159 seconds gives "3.14s:".
            msg.messageString = string.Empty + Time.time.ToString("F2") + "s:\t\t " + inMessage;
            msg.messageColor  =  inColor.HasValue ? inColor.Value : Color.white;

            Instance.m_AnimMessages.Add(msg);

            Instance.m_PendingAnimMessagesCount ++;

            if (Instance.m_AnimMessages.Count > MAX_ANIM_MESSAGES)
            {
                Instance.m_AnimMessages.RemoveAt(0);      // remove the oldest message
            }
        }
    }

    public static List<sAnimMessage> GetPendingAnimMessages()
    {
        if (Instance != null && Instance.m_PendingAnimMessagesCount != 0)
        {
            // If the count is larger than the list, unread entries were lost. Clearing resets both
            // values to zero, so the call then returns an empty list rather than null.
            if(Instance.m_PendingAnimMessagesCount > Instance.m_AnimMessages.Count)
            {
                ClearAnimMessages();        // at least 1 pending message was dropped from the list, clear all cached messages and start again
            }

            // Takes the newest pending entries: with 10 stored and 3 pending, this covers indices
            // 7 to 9.
            List<sAnimMessage> lastMessages = Instance.m_AnimMessages.GetRange(Instance.m_AnimMessages.Count - Instance.m_PendingAnimMessagesCount,
                Instance.m_PendingAnimMessagesCount);

            Instance.m_PendingAnimMessagesCount = 0;                              // we have taken the messages, no pending messages exist now.

            return lastMessages;
        }

        // Null means either no instance exists or nothing new has been added.
        return null;
    }

    public static int GetAnimMessagesCount()
    {
        if (Instance != null)
        {
            return Instance.m_AnimMessages.Count;
        }
        return 0;
    }

    public static void ClearAnimMessages()
    {
        if (Instance != null)
        {
            Instance.m_AnimMessages.Clear();
            Instance.m_PendingAnimMessagesCount = 0;
        }
    }

    public static void ToggleExpandState(string inStateName)
    {
        if (Instance != null)
        {
            // Each call flips the name between present and absent, so calling twice restores the
            // original state.
            if (Instance.m_ExpandedStates.Contains(inStateName))
            {
                Instance.m_ExpandedStates.Remove(inStateName);
            }
            else
            {
                Instance.m_ExpandedStates.Add(inStateName);
            }
        }
    }

    public static bool IsExpandedState(string inStateName)
    {
        if (Instance != null)
        {
            return Instance.m_ExpandedStates.Contains(inStateName);
        }

        return false;
    }
}
