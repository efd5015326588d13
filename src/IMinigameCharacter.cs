/*
 * Contract for a mini game character: setup with its game, movement and placement, teardown,
 * default state checks, and start, game over and intro animations returning floats along with
 * their clips.
 */
using UnityEngine;

public interface IMinigameCharacter
{
    void InitCharacter(IMiniGame inMiniGame);
    void MoveTowards(Vector3 inPosition);
    void SetPosition(Vector3 inPosition);
    void DestroyCharacter();
    void CleanUpCharacter();
    Transform transform { get; }

    //Animation
    bool IsInDefaultState();
    void ResumeDefaultState();
    float PlayStartGameAnimation();
    float PlayGameOverAnimation();
    float PlayIntroAnimation();

    AnimationClip animIntro { get; }
	AnimationClip animGameOver { get; }
	AnimationClip animGameStart { get; }
}
