using UnityEngine;

/// <summary>
/// The in-game currency wallet, kept in PlayerPrefs and in UserDataDistributor's InGameCredit ref,
/// which the credit labels read.
/// </summary>
public class GameCredit : SingletonClass<GameCredit>
{
    private const string kCreditKey = "InGameCredit";

    public int InGameCredit
    {
        get { return PlayerPrefs.GetInt(kCreditKey, 0); }
    }

    /// <summary>
    /// Adds a reward (positive) or takes a payment (negative) and saves the balance.
    /// </summary>
    public void ChangeInGameCredit(int p_Delta)
    {
        PlayerPrefs.SetInt(kCreditKey, InGameCredit + p_Delta);
        PlayerPrefs.Save();
        ShowCredit();
    }

    private void ShowCredit()
    {
        ((IFRef<float, int>)UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.InGameCredit)).Value = InGameCredit;
    }
}
