using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRoomEntry : InstantiableBehaviour<RoomData>
{
    public Action<RoomData> onEnterRoom;

    // list children 
    public Button btnEnter; 
    public GameObject tagMC;
    public GameObject tagStarter;
    public GameObject tagPremium;
    public GameObject markerConfessed;
    public Text textRoomName;
    public Image imageHead;

    // references
    CharacterData character;    // character data of this entry 

    // Set display infos with input data which knows what to display for a given room entry.
    public override void OnInstantiated()
    {
        // refresh when a collectible is unlocked
        Model.State.collectibleUnlocked += OnCollectibleUnlocked;

        // additional instantation step
        Setup();
    }

    void OnCollectibleUnlocked(CollectibleData data)
    {
        // Only a collectible that unlocks this room's character triggers a refresh.
        if(data.unlockCharacter && data.targetCharacter == InstanceData.character)
        {
            Setup();
        }
    }

    void Setup()
    {
        // get some depended data
        RoomData      data = this.instanceData;
        character = data.character;

        bool characterUnlocked = Model.State.CharacterUnlocked(character);         // character of this room is unlocked
        bool isMCCharacter     = data.character == Model.State.MainCharacterData;  // is main character's room
        RoomState  roomState   = Model.State.RoomState(data.name); // get room's data state
        bool isCompleted       = false;
        // Rooms never opened have no state, so they count as not completed.
        if(roomState != null) // room might have never been opened
        {
            isCompleted = roomState.completed;
        }

        // refresh tags
        tagPremium  .SetActive(false);
        tagMC       .SetActive(isMCCharacter);
        // Every room that isn't the main character's shows the starter tag.
        tagStarter  .SetActive(!isMCCharacter);
        markerConfessed.SetActive(isCompleted && !isMCCharacter);

        // set texts
        textRoomName.color = isMCCharacter? Color.black : Color.white;
        // Locked characters show "???" and a black-tinted head as a silhouette.
        textRoomName.text  = characterUnlocked ? data.character.characterName : "???";

        CharacterDataSkin skin = Model.State.GetCharacterCurrentSkin(data.character.name);
        imageHead.sprite = skin.head1;
        if(characterUnlocked)
        {
            imageHead.color = Color.white;
        }
        else
        {
            imageHead.color = Color.black;
        }

        btnEnter.interactable = Model.State.CharacterUnlocked(character);
    }

    public void FunctionEnter()
    {
        // Checked again here, since the button's interactable flag is only set in Setup.
        if(!Model.State.CharacterUnlocked(character))
        {
            return;
        }
        onEnterRoom?.Invoke(instanceData);
    }
}
