/*
 * One skin option in the picker: its avatar idles, walks while selected, and clicking the entry
 * reports its skin through onSkinSelected.
 */
using UnityEngine;
#pragma warning disable 0649

public class UISelectSkinEntry : InstantiableBehaviour<CharacterDataSkin>
{
    public System.Action<CharacterDataSkin> onSkinSelected;

    public AvatarPlayer avatar;

    public override void OnInstantiated() {
        CharacterDataSkin skin = instanceData;
        avatar.SetCharacterSkin(skin);
        avatar.PlayIdle(false);
    }

    public void SetSelected(bool selected){
        // The walking animation is what marks the selected entry.
        if(selected)
            avatar.PlayWalk(false);
        else
            avatar.PlayIdle(false);
    }

    #region BUTTON_ACTIONS

    public void ActionSelectEntry(){
        onSkinSelected?.Invoke(InstanceData);
    }
    #endregion
}
