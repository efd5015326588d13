using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pays the awards that a finished chore earns, the credit and XP that the current level gives
/// each, and shows them on its label, one line an award.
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
        string shown = string.Empty;
        foreach (C_AwardInfo.C_AwardDef award in p_Awards)
        {
            int awardCredit = levelData.GetAwardCreditValue(award.m_Type);
            int awardXP = levelData.GetAwardXPValue(award.m_Type);
            credit += awardCredit;
            xp += awardXP;
            shown += (shown.Length > 0 ? "\n" : "") + award.m_Type + ": +" + awardCredit + " credit, +" + awardXP + " XP";
        }
        GameCredit.Instance.ChangeInGameCredit(credit);
        PlayerLevel.Instance.XP += xp;
        if (m_Label != null)
        {
            m_Label.text = shown;
        }
    }
}
