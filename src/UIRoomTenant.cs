/*
 * Panel for a room's tenant that shows skin-dependent art, the name, a combined description, the
 * credit, the room's furniture entries and a confession button. The confession button is enabled
 * only once the room is completed. Show fills the panel from a RoomInstance and keeps that room,
 * and skin changes for that room's character redraw it. Dialogue requests from the furniture
 * entries and the confession button go out through onPlayDialogue, and the gallery and skin
 * buttons pass the room's character outward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRoomTenant : MonoBehaviour {

    public Action<DialogueData> onPlayDialogue;
    public Action<CharacterData> onOpenGallery;
    public Action<CharacterData> onChangeSkin;

    public UIRoomTenantFurniture baseRoomTenantFurniture;
    public Button buttonConfession;
    RoomInstance room;

    [Header("Character details")]
    public Image imageChibi;
    public Image imageHighlight1;
    public Image imageHighlight2;
    public Text textName;
    public Text textDescription;
    public Text textCredit;
    
    /// <summary>
    /// Show and Hide clear this flag, so a panel shown before Start runs is not hidden by Start.
    /// </summary>
    bool hideOnStart = true;
    void Start() {
        if(hideOnStart){
            Hide();
        }
        Model.State.onCharacterSkinChange += OnCharacterSkinUpdate;
    }

    void OnCharacterSkinUpdate(CharacterData character, CharacterDataSkin skin){
        if(room.data.character == character){
            ShowCharacter(character);
        }
    }

    public void Show(RoomInstance roomInstance = null){
        hideOnStart = false;
        gameObject.SetActive(true);

        if(roomInstance == null){
            return;
        }
        room = roomInstance;
        ShowCharacter(room.data.character);
        buttonConfession.interactable = room.state.completed;
        foreach(UIRoomTenantFurniture instance in baseRoomTenantFurniture.ReInstantiate(room.FurnitureInstances)){
            instance.onPlayDialogue += OnPlayDialogue;
        }
    }

    public void ShowCharacter(CharacterData data){
        var s = Model.State.GetCharacterCurrentSkin(data.name);
        if(s == null){
            s = data.defaultSkin;
        }
        imageChibi.sprite = s.chibi;
        imageHighlight1.sprite = s.highlight1;
        imageHighlight2.sprite = s.highlight2;
        textName.text = data.characterName;
        // For the main character, the displayed name comes from the skin's full name instead.
        if(data == Model.State.MainCharacterData){
            textName.text = s.fullname;
        }
        // The blank-line separator is used only when both texts have content; for example, an
        // empty skin description gives just the character description.
        string splitter = !string.IsNullOrWhiteSpace(data.description) && !string.IsNullOrWhiteSpace(s.description) ? "\n\n" : "";
        textDescription.text = data.description + splitter + s.description;
        textCredit.text = data.descriptionCredit;
    }

    public void Hide(){
        hideOnStart = false;
        gameObject.SetActive(false);
    }

    public void PlayConfessionDialogue(){
        OnPlayDialogue(room?.data?.confessionDialogue);
    }

    void OnPlayDialogue(DialogueData dialogue){
        onPlayDialogue?.Invoke(dialogue);
    }

    #region BUTTON_ACTIONS

    public void ActionOpenGallery(){
        onOpenGallery?.Invoke(room.data.character);
    }

    public void ActionChangeSkin(){
        onChangeSkin?.Invoke(room.data.character);
    }

    #endregion
}
