using System;
using UnityEngine;
using UnityEngine.UI;

// This class handles what is reactable for room interface
//
// The room is made of furnitures and UIs, these UIs can be interacted. 
// This class provides methods/calls for all those wannable interactions.

public class UIRoom : MonoBehaviour
{
    // main ui
    [Header("Main interfaces")]
    public UIRoomResources uiRoomResources;
    public GameObject      groupFurnitureMarkers;


    // main btns
    public Button           btnNote;
    public Button           btnSettings;
    public Button           btnBack;
    public Button           btnPlay;
    public Button           btnTalk;
    public Button           btnTap;
    public Button           btnLove;

    [Header("Furniture markers")]
    public UIRoomFurnitureMarker    baseFurnitureMarker;  // furniture marker prefab

    public Action onTap;
    public Action onQuit;
    public Action onLog;
    public Action onConfirmLove;
    public Action onBanter;
    public Action onSettings;

    // player interactions, triggers when user select one marker
    public Action<FurnitureInstance> onFurnitureSelected;

    RoomInstance room; // reference to the room instance loaded to environment //
    public RoomInstance Room
    {
        get
        {
            return room;
        }
    }

    // set up room instance, its love button and its furniture markers
    public void SetupRoomInstance(RoomInstance room)
    {
        this.room = room;

        // The love button shows only while the room is ready to complete and not yet completed.
        btnLove.gameObject.SetActive(this.room.state.completeReady && !this.room.state.completed);

        // setup markers
        SetupFurnitureMarkers(room); // this will cause selection in the furniture ui

        // Handlers are added on every call and never removed, so calling this more than once
        // repeats them.
        Model.State.onRoomCompleteReady += OnRoomCompleteReady;
        Model.State.onRoomCompleted     += OnRoomCompleted;
    }

    void OnRoomCompleteReady(RoomState state)
    {
        // Events fire for every room; only the loaded room's state counts. A null room skips all
        // events.
        if(state != room?.state)
        {
            return;
        }
        btnLove.gameObject.SetActive(true);
    }

    void OnRoomCompleted(RoomState state)
    {
        if (state != room?.state)
        {
            return;
        }
        btnLove.gameObject.SetActive(false);
    }

    public void SetupFurnitureMarkers(RoomInstance roomInstance)
    {
        // The template is hidden so only the made copies act as markers.
        baseFurnitureMarker.gameObject.SetActive(false);
        FurnitureInstance[] furnitures = roomInstance.GetComponentsInChildren<FurnitureInstance>();
        baseFurnitureMarker.ReInstantiate(furnitures);

        foreach (UIRoomFurnitureMarker marker in baseFurnitureMarker.Instances)
        {
            // Each marker forwards its selection through one shared event for the whole room.
            marker.onSelected += (FurnitureInstance instance) => { onFurnitureSelected?.Invoke(instance); }; // tell UI about player selecting furniture instance.
        }
    }

    // Misc public actions
    public void OnTap()
    {
        onTap?.Invoke();
    }
    public void OnExit()
    {
        onQuit?.Invoke();
    }
    public void OnLog()
    {
        onLog?.Invoke();
    }
    public void OnConfirmLove()
    {
        onConfirmLove?.Invoke();
    }
    public void OnBanter()
    {
        onBanter?.Invoke();
    }

    public void OnSettings()
    {
        onSettings?.Invoke();
    }
}
