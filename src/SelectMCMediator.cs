/*
 * Shows the skin choices for the stored main character; picking one saves the skin in model state
 * and moves to the main room scene.
 */
using UnityEngine;

public class SelectMCMediator : MonoBehaviour {
	
	public UISelectSkin uiSelectMC;

	void Start () {
		
		var characterCode = Model.State.MainCharacterData.name;
		
		uiSelectMC.onCharacterSkinSelected += CharacterSkinSelected;
		uiSelectMC.SetupCharacter(characterCode);
	}

	void CharacterSkinSelected (string characterCode, string skinCode) {
		Model.State.SelectCharacterSkin(characterCode, skinCode);
		Model.Scene.sceneMainroom.Transition();
	}
}
