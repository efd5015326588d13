using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pays the awards that a finished chore earns, the credit and XP that the current level gives
/// each, and shows them on its label.
/// </summary>
public class AwardFeed : MonoBehaviour
{
    public static AwardFeed instance = null;

    public UILabel m_Label;

    void Awake()
    {
        instance = this;
    }

    public void AddAwards(List<C_AwardInfo.C_AwardDef> p_Awards, float p_AddedPoints, ChoreObjectInfo p_Info)
    {
        PlayerLevel.C_LevelData levelData = PlayerLevel.GetCurrentLevelData();
        if (levelData == null)
        {
            return;
        }
        int credit = 0;
        int xp = 0;
        foreach (C_AwardInfo.C_AwardDef award in p_Awards)
        {
            credit += levelData.GetAwardCreditValue(award.m_Type);
            xp += levelData.GetAwardXPValue(award.m_Type);
        }
        GameCredit.Instance.ChangeInGameCredit(credit);
        PlayerLevel.Instance.XP += xp;
        if (m_Label != null)
        {
            m_Label.text = "+" + credit + " +" + xp + " XP";
        }
    }
}
