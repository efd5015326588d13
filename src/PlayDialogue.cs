/*
 * Forwards dialogue assets to a DialoguePlayer. Reset fills the player reference from the same
 * GameObject, and each PushDialogue overload plays either the serialized asset or a passed one,
 * doing nothing while no player is set.
 */
using UnityEngine;

public sealed class PlayDialogue : MonoBehaviour 
{
    [SerializeField] private DialoguePlayerAsset m_Asset  = null;
    [SerializeField] private DialoguePlayer      m_DialoguePlayer;

	private void Reset()
	{
	    DialoguePlayer dp = GetComponent(typeof(DialoguePlayer)) as DialoguePlayer;

        if (dp != null)
        {
            m_DialoguePlayer = dp;
        }
	}

	public void PushDialogue()
    {
        if (m_DialoguePlayer != null )
        {
			m_DialoguePlayer.Play(m_Asset);
		}
    }

	public void PushDialogue(DialoguePlayerAsset p_Asset)
    {
        if (m_DialoguePlayer != null )
        {
			m_DialoguePlayer.Play(p_Asset);
		}
    }
}
