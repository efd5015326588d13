/*
 * Shows or hides a pop-up and its sprites together, and lists linger sprites that a sequence uses
 * to keep the previous pop-up on screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUpPanel : MonoBehaviour
{
    #region Public Variables

    public bool m_RequiresDismiss = false;
    public float m_Duration = 1.0f;
    public List<UISprite> m_LingerSprites = new List<UISprite>();

    #endregion Public Variables

    #region Private Methods
  
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void SetActive(bool p_Active)
    {
        gameObject.SetActive(p_Active);
        // Includes inactive children so that hidden sprites are toggled too.
        UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].enabled = p_Active;
        }

        for (int i = 0; i < m_LingerSprites.Count; i++)
        {
            if (m_LingerSprites[i] != null)
            {
                m_LingerSprites[i].enabled = p_Active;
            }
        }


    }

    public bool HasLingerSprite(UISprite p_Sprite)
    {
        // Returns false for a null or destroyed sprite; otherwise compares by reference with each
        // linger sprite.
        if (!p_Sprite)
        {
            return false;
        }

        for (int i = 0; i < m_LingerSprites.Count; i++)
        {
            if (p_Sprite == m_LingerSprites[i])
            {
                return true;
            }
        }

        return false;
    }

    #endregion Private Methods
}
