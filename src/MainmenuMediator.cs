/*
 * Wires main-menu buttons to their panels, to the gacha roll on the shared model state and to
 * external links, and fills in the news text. Each unlocked collectible is shown on the character
 * result panel when its unlockCharacter flag is set, otherwise on the illustration result panel.
 */
using UnityEngine;

public class MainmenuMediator : MonoBehaviour {
	
	public UIMainmenu uiMainmenu;
	public UISoundSetting uiSoundSetting;
	public UIGumroadRedeem uiGumroadRedeem;
	public UIGachaResultCharacter uiGachaResultCharacter;
	public UIGachaResultIllustration uiGachaResultIllustration;

	void Start () {
		uiMainmenu.onSelectRedeem += uiGumroadRedeem.Show;
		uiMainmenu.onSettings += uiSoundSetting.Show;
		uiMainmenu.gachaButton.onGachaSelect += Model.State.GachaCollectible;
		uiMainmenu.onSelectPatreon += () => { Application.OpenURL(Model.Rule.linkPatreon); };
		uiMainmenu.onSelectTwitter += () => { Application.OpenURL(Model.Rule.linkTwitter); };
		
		uiMainmenu.textNews.text = Model.Rule.messageNews;
		
		Model.State.collectibleUnlocked += (CollectibleData collectible) => {
			if (collectible.unlockCharacter)
				uiGachaResultCharacter.Show(collectible);
			else
				uiGachaResultIllustration.Show(collectible);
		};
	}
}
