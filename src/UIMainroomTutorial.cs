/*
 * Runs the in-room tutorial as one coroutine that steps through dialogue, tapping for hearts,
 * opening the furniture panel and upgrading, fading a hint popup in and out around most steps.
 * Each step loops on a local flag that a model or UI event handler clears. The dialogue and
 * tapping steps are skipped when their condition already holds. Only the room's first furniture
 * instance is tracked.
 */
using System.Collections;
using UnityEngine;

public class UIMainroomTutorial :MonoBehaviour
{
    public UIRoom               uiRoom;
    public UIDialogue           uiDialogue;
    public UIRoomFurnitureInfo  uiFurniture;
    
    public GameObject           block;
    
    public CanvasGroup          tutorialWelcome;
    public CanvasGroup          tutorialTap;
    public CanvasGroup          tutorialTapContinue;
    public CanvasGroup          tutorialUpgrade;
    public CanvasGroup          tutorialUpgradeConfirm;
    public CanvasGroup          tutorialComplete;

    bool next;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // reset
        tutorialWelcome      .gameObject.SetActive(false);
        tutorialTap          .gameObject.SetActive(false);
        tutorialTapContinue  .gameObject.SetActive(false);
        tutorialUpgrade      .gameObject.SetActive(false);
        tutorialUpgradeConfirm.gameObject.SetActive(false);
        tutorialComplete     .gameObject.SetActive(false);

        // wait for animation to end, blocking is needed to prevent player do anything prematurely.
        yield return true;
        // Three frame yields give the room and its UI time to finish setting up before their state
        // is read.
        yield return true;
        yield return true;

        RoomState room = uiRoom.Room.state; // get room state
        FurnitureState furnitureState = uiRoom.Room.FirstFurnitureInstance.state; // tutorial only cares about the first not all the furniture instances in a room.

        block.SetActive(false);

        // Room tutorial
        if (room.completed)
        {
            block.SetActive(false);
            // A completed room ends the tutorial with no popups.
            yield break;
        }
        // sentence and dialogue panel tutorial
        if (!room.introduced)
        {
            // This local shadows the block field inside the braces; the lambda captures it, so the
            // dialogue completion handler releases the loop below.
            bool block = true;
            uiDialogue.onDialogueComplete += () =>
            {
                block = false;
            };
            while (block) yield return true;
        }

        // upgrade btn tutorial
        if (furnitureState.expRate < 1.0f)
        {
            ShowPopup(tutorialTap); // shows popup
            bool block = true;      // block the routine from executing next step
            // The heart count argument is ignored; any tutorial heart collection ends this step.
            Model.State.onTutorialHeartCollected += (int i) =>
            {
                block = false;  // remove block
            };
            while (block) yield return true; // wait 
            HidePopup(tutorialTap);
        }
        if (furnitureState.expRate < 1.0f)
        {
            ShowPopup(tutorialTapContinue);
            bool block = true;
            Model.State.onFurnitureStateUpdated += (FurnitureState state) =>
            {
                // Tests the captured first-furniture state, not the state passed in, so an update
                // to any furniture re-checks the first one, and only its expRate reaching 1
                // releases the step.
                if (furnitureState.expRate >= 1.0f)
                {
                    block = false;
                }
            };
            while (block) yield return true;
            HidePopup(tutorialTapContinue);
        }

        // hearts full, point out to player that she can open the panel and upgrade things
        ShowPopup(tutorialUpgrade);
        {
            bool block = true;
            uiFurniture.onFurnitureInfoOpen += () =>
            {
                block = false;
            };
            while (block) yield return true;
        }
        HidePopup(tutorialUpgrade);

        // explain upgrade confirmation
        ShowPopup(tutorialUpgradeConfirm);
        {
            bool block = true;
            Model.State.onFurnitureStateLevelup += (FurnitureState state) =>
            {
                // Released on a level-up event once the first furniture is at tier 1 or above, for
                // example when it goes from tier 0 to 1.
                if (furnitureState.tier >= 1)
                {
                    block = false;
                }
            };
            while (block) yield return true;
        }
        HidePopup(tutorialUpgradeConfirm);

        // dialogue complete
        {
            bool block = true;
            uiDialogue.onDialogueComplete += () =>
            {
                block = false;
            };
            while (block) yield return true;
        }

        // The completion popup fades in and stays showing; the coroutine ends here.
        ShowPopup(tutorialComplete);
    }

    IEnumerator WaitConfirm()
    {
        block.SetActive(true);
        next = false;
        while (!next) yield return true; // wait for input
        block.SetActive(false);
    }

    public void Confirm()
    {
        next = true;
    }

    void ShowPopup(CanvasGroup popup)
    {
        StartCoroutine(CoShowPopup(popup));
    }
    IEnumerator CoShowPopup(CanvasGroup popup)
    {
        popup.gameObject.SetActive(true);
        // Alpha rises linearly over 0.4 seconds because i gains deltaTime/0.4 each frame; at 60
        // fps that is about 0.042 per frame, and alpha is then set exactly to 1.
        for (float i = 0; i < 1.0f; i += Time.deltaTime / 0.4f)
        {
            popup.alpha = i;
            yield return true;
        }
        popup.alpha = 1.0f;
    }
    void HidePopup(CanvasGroup popup)
    {
        StartCoroutine(CoHidePopup(popup));
    }
    IEnumerator CoHidePopup(CanvasGroup popup)
    {
        // Mirrors the fade-in over 0.4 seconds, then deactivates the popup object.
        for (float i = 0; i < 1.0f; i += Time.deltaTime / 0.4f)
        {
            popup.alpha = 1.0f - i;
            yield return true;
        }
        popup.gameObject.SetActive(false);
    }
}
