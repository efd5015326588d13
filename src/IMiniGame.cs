/*
 * Contract for a mini game: its info, the camera target to return to, handlers for play, continue,
 * quit, restart and pause buttons, world click and press input, a name, and LetsPlay.
 */
using UnityEngine;

public interface IMiniGame
{
    MiniGameInfo GameInfo { get; set; }

    CameraTarget GetReturnCameraTarget();

    void OnPlayButtonClick();
    void OnEnsurePlaySuccess();
    void OnAdvertContinueButton();
    void OnEnsurePlayFailButton();
    void OnContinueToQuitButton();
    void OnQuitButton();
    void OnRestartButton();
    void OnPauseButton();
    void OnPauseBackButton();

    void OnClick(GameObject clickedObject);
    void OnPress(GameObject pressedObject, bool bIsPressed);

    string GetName();
    bool LetsPlay();
}
