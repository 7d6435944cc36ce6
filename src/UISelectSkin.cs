/*
 * Skin picker for one character. SetupCharacter builds an entry for each skin and preselects the
 * character's current skin, falling back to its default skin. Choosing an entry marks it as
 * selected, shows the skin's full name (or the character name when that is empty) and swaps the
 * displayed portrait. Confirming reports the character and skin names through
 * onCharacterSkinSelected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0649

public class UISelectSkin : MonoBehaviour
{
    public Action<string, string> onCharacterSkinSelected;
    public UISelectSkinEntry baseEntry;
    public Transform portraitContainer;
    public Text textName;
    public PortraitInstance currentPortraitInstance;
    CharacterData currentCharacter;
    CharacterDataSkin currentSkin;

    public void SetupCharacter(string characterCode){
        currentCharacter = Model.Data.Character(characterCode);
        currentSkin = Model.State.GetCharacterCurrentSkin(characterCode);
        if(currentSkin == null)
            currentSkin = currentCharacter.defaultSkin;

        foreach(UISelectSkinEntry instance in baseEntry.ReInstantiate(currentCharacter.skins)){
            instance.onSkinSelected += OnSkinSelected;
        }
        // Runs the selection path once so the highlight, name and portrait match the starting
        // skin.
        OnSkinSelected(currentSkin);
    }

    void OnSkinSelected(CharacterDataSkin skin){
        currentSkin = skin;
        foreach(UISelectSkinEntry instance in baseEntry.Instances){
            instance.SetSelected(instance.InstanceData == skin);
        }
        textName.text = string.IsNullOrEmpty(skin.fullname) ? currentCharacter.characterName : skin.fullname;

        // Only one portrait exists at a time, and a skin without a portrait leaves the container
        // empty.
        if(currentPortraitInstance != null){
            Destroy(currentPortraitInstance.gameObject);
        }
        currentPortraitInstance = null;
        if(skin.portrait != null){
            var portrait = Instantiate(skin.portrait, portraitContainer);
            portrait.transform.localScale = Vector3.one;
            portrait.transform.localPosition = Vector3.zero;
            portrait.CurrentMood = PortraitInstance.Mood.normal;
            currentPortraitInstance = portrait;
        }
    }

    #region BUTTON_ACTIONS

    public void ActionConfirmSkinSelection(){
        onCharacterSkinSelected?.Invoke(currentCharacter.name, currentSkin.name);
    }

    #endregion
}
