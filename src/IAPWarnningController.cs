/*
 * Shows an in-app purchase notice popup on first boot, then sends the player either to the home
 * screen or straight into the tutorial combat level, depending on whether the tutorial is
 * finished.
 */
using UnityEngine;
using System.Collections;

public class IAPWarnningController : MonoBehaviour
{
    //true之時會認為這是第一次開過程式
    private bool _firstBoot = true;
    /// <summary>
    /// Popup顯示訊息
    /// </summary>

    public IEnumerator Start()
    {
        // Waits one frame before showing the popup or changing the game state.
        yield return null;
        if (_firstBoot == true)
        {
            var warnningMessage =
 @"THIS GAME IS FREE TO PLAY, BUT YOU CAN CHOOSE TO PAY FOR SOME EXTRA THINGS. YOU CAN DISABLE IN-APP PURCHASING BY ADJUSING YOUR DEVICE SETTINGS.";
            var buttonText = "Continue";
            // Passes this component and the method name, so the popup can call GoToGame when its
            // button is pressed.
            PopupManager.Instance.ShowGeneralPopup(warnningMessage, buttonText, this, "GoToGame");
        }
        else
        {
            GoToGame();
        }
    }


    private void Update()
    {

    }

    void GoToGame()
    {

        if (TutorialManager.Instance.IsTutorialLevelFinish == true)
        {
            TutorialManager.Instance.IsTutorialLevel = false;
            GameManager.Instance.GotoState(GameManager.State.HOME);
        }
        else
        {
            //直接進入教學模式
            GameManager.Instance.IsSinglePlayer = true;
            // Unity's object check skips the server flag when no NetworkManager instance exists.
            if (NetworkManager.Instance)
                NetworkManager.Instance._isServer = false;
            TutorialManager.Instance.IsTutorialLevel = true;
            // The single-player flag, tutorial flag and stage are all set before the state change
            // that enters combat.
            GameManager.Instance.SelectedStageId = GameManager.Instance.LevelManager.GetTutorialLevel();
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }
}
