/*
 * Gameplay modifiers: timed invincibility and score multipliers, score adding and reading, and
 * time played tracking.
 */
using UnityEngine;

public interface IMiniGameModifiers
{
    void GrantInvincibility(float duration);
    bool HasScoreMultiplier { get; }
    void GrantScoreModifier(float multiplierValue, float duration);
    void AddScore(int baseAmount);
    int GetScore();
    void AddTimePlayed(float time);
}
