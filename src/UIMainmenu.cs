/*
 * Main menu with a horizontally snapping page scroller. Start moves the content into the scroll
 * view, builds a UIRoomEntry per room and returns to the page stored in the session. Entering a
 * room saves the page and room in the session, then loads the main room scene for the player's own
 * room, else the generic room scene. The Function methods forward button presses to the matching
 * actions and do nothing when none is attached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMainmenu : MonoBehaviour
{
    public RectTransform scrollViewContainer;
    public RectTransform mainmenuContent;
    public UnityEngine.UI.Extensions.HorizontalScrollSnap scrollScreen;
    public UIMainmenuGachaButton gachaButton;
    public Text textNews;

    [Header("Page names")]
    public Text textPageName;
    public List<string> pageNames = null;

    [Header("Button settings")]
    public Button buttonHome;
    public Button buttonSetting;

    [Header("Base room entries")]
    public UIRoomEntry uiRoomEntry = null;

    public System.Action onSelectPatreon;
    public System.Action onSelectGumroad;
    public System.Action onSelectTwitter;
    public System.Action onSelectRedeem;
    public System.Action onSelectLog;
    public System.Action onSettings;

    void Awake()
    {
    }

    // Start is called before the first frame update
    System.Collections.IEnumerator Start()
    {
        // needed so UI doesnt glitch out performance wise!!!!
        mainmenuContent.SetParent(scrollViewContainer);
        // Waits one frame after reparenting before zeroing the local position.
        yield return true;
        mainmenuContent.transform.localPosition = Vector3.zero;

        SetupRoomEntries();

        scrollScreen.GoToScreen(Model.Session.mainMenuPage, true);
        OnPagePreviewChanged(Model.Session.mainMenuPage);
    }

    public void GoToScreen(int screen)
    {
        scrollScreen.GoToScreen(screen, true);
        OnPagePreviewChanged(screen);
    }

    public void OnPagePreviewChanged(int page)
    {
        // page must be a valid index into pageNames.
        textPageName.text = pageNames[page];
    }

    void SetupRoomEntries()
    {
        var rooms = Model.Data.rooms;
        uiRoomEntry.ReInstantiate(rooms);
        foreach (UIRoomEntry instance in uiRoomEntry.Instances)
        {
            instance.onEnterRoom += EnterRoom;
        }
    }

    void EnterRoom(RoomData room)
    {
        // Saved so Start returns to this page when the menu loads again.
        Model.Session.mainMenuPage = scrollScreen.CurrentPage;
        Model.Session.currentRoom = room;

        if (room == Model.State.MainPlayerRoom)
        {
            Model.Scene.TransitionTo(Model.Scene.sceneMainroom);
        }
        else
        {
            Model.Scene.TransitionTo(Model.Scene.sceneRoom);
        }
    }

    //----------
    //FUNCTIONS
    //----------

    public void FunctionPatreon()
    {
        onSelectPatreon?.Invoke();
    }

    public void FunctionGumroad()
    {
        onSelectGumroad?.Invoke();
    }

    public void FunctionTwitter()
    {
        onSelectTwitter?.Invoke();
    }

    public void FunctionRedeem()
    {
        onSelectRedeem?.Invoke();
    }
    public void FunctionOpenLog()
    {
        onSelectLog?.Invoke();
    }

    public void FunctionSettings()
    {
        onSettings?.Invoke();
    }
}
