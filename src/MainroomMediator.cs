using System.Collections;
using System.Linq;
using UnityEngine;

public class MainroomMediator : MonoBehaviour {

	public UIRoom uiRoom;
	public UIRoomFurnitureInfo uiRoomFurnitureInfo;
	public UIRoomTenant uiRoomTenant;
	public RoomRunner roomRunner;
	public AvatarPlayer avatarPlayer;
	public UIDialogue uiDialogue;
	public UISoundSetting uiSoundSetting;
	public UIGallery uiGallery;
	public UIRoomChangeSkin uiRoomChangeSkin;
	public UIRoomResources uiRoomResources;

	ModelState state;
	public RoomInstance GameplayRoomInstance {
		get {
			return this.roomInstance;
		}
	}

	#region Debug

	[UnityPickers.AssetPicker("")]
	public RoomInstance debugRoom;

	#endregion

	RoomInstance targetRoom;

	RoomInstance roomInstance;

	IEnumerator Start () {
		
		// Waits one frame before setting up the room.
		yield return true;
		
		this.targetRoom = GetRoom();
		// With no room chosen, falls back to the inspector debug room, or else any loaded room
		// whose character code is "chr_brit".
		if (this.targetRoom == null) {
			
			#region Debug

			if (this.debugRoom == null)
				this.debugRoom = (RoomInstance) Resources.FindObjectsOfTypeAll(typeof(RoomInstance))
					.FirstOrDefault(instance => ((RoomInstance) instance).data.character.code == "chr_brit");

			this.targetRoom = this.debugRoom;

			#endregion
		}

		this.uiRoomTenant.onSelectFurniture += PlayLogDialogue;

		this.state = Model.State;

		// Drops any earlier instance so only one room runs at a time.
		if (this.roomInstance != null) {
			GameObject.DestroyImmediate(this.roomInstance.gameObject);
			this.roomInstance = null;
		}

		this.roomInstance = this.roomRunner.SetupRoom(this.targetRoom);
		if (this.roomInstance.data.bgm != null)
			Model.Audio.PlayBGM(this.roomInstance.data.bgm);
		else {
			// Rooms without their own track fall back to the default background music.
			Model.Audio.PlayBGM();
		}

		this.uiDialogue.Hide();
		this.uiRoom.Bind(this.roomInstance);

		foreach (var instance in this.roomInstance.FurnitureInstances) {
			instance.onFirstInteracted += FurnitureFirstInteracted;
			instance.onUpdated += FurnitureUpdated;
		}

		// OrderBy on a bool puts furniture with excludeFromNodePath false first, so focus lands on
		// pathable furniture when there is any.
		var curatedFurnitures = this.roomInstance.FurnitureInstances.OrderBy(furniture => furniture.data.excludeFromNodePath);
		var furnitureInstance = curatedFurnitures.FirstOrDefault();
		if (furnitureInstance != null)
			this.uiRoom.Focus(furnitureInstance, false);

		uiRoom.uiRoomFurnituresList.Hide();

		// Copies saved volumes into the sliders before any dialogue plays.
		if (this.state.volume != null) {
			uiSoundSetting.bgmSlider.value = this.state.volume.bgm;
			uiSoundSetting.sfxSlider.value = this.state.volume.sfx;
			uiSoundSetting.voicesSlider.value = this.state.volume.voices;
			uiSoundSetting.muteMasterToggle.isOn = this.state.volume.muted;
		}

		// The game code runs only from the second visit onward; the first visit just records the
		// flag and saves.
		if (this.state.TutorialCompleteFarm) {
			yield return this.state.gameCode.StartGamecode();
		} else {
			this.state.TutorialCompleteFarm = true;
			Model.State.SaveToFile();
		}

		// Locks the room UI and flags InBattle while the intro cinematic object exists; both are
		// restored once it destroys itself.
		if (this.roomInstance.data.introCinematic) {
			//disable UI
			CanvasGroup parentCanvasGroup = uiRoom.GetComponent<CanvasGroup>();
			parentCanvasGroup.interactable = false;
			parentCanvasGroup.blocksRaycasts = false;
			Model.State.InBattle = true;
			GameObject introObject = GameObject.Instantiate(this.roomInstance.data.introCinematic);
			yield return new WaitUntil(() => introObject == null);
			parentCanvasGroup.interactable = true;
			parentCanvasGroup.blocksRaycasts = true;
			Model.State.InBattle = false;
		}
			
		yield return this.CoIntroduce();

		uiRoom.groupFurnitureMarkers.SetActive(true);
		uiRoomTenant.Show(roomInstance);

		// Tutorial steps 7 and 8 each play the next tutorial dialogue and advance the counter by
		// one.
		if (this.state.ProgressTutorial == 7) {
			yield return uiDialogue.CoPlayDialogue(Model.Data.GetTutorial(8).dialogue);

			// Find returns null if the room has no "fnt_blackboard_invest", and the next line
			// would then throw.
			var furniture = this.roomInstance.FurnitureInstances.Find(instance => instance.data.code == "fnt_blackboard_invest");
			// A start/stop pass with no wait, followed by applying the saved furniture state.
			furniture.StartInteraction(false);
			furniture.StopInteraction();

			furniture.SetFurnitureState(this.state.Furniture(furniture.data.code));
			this.state.ProgressTutorial = 8;
		}
		else if (this.state.ProgressTutorial == 8) {
			yield return uiDialogue.CoPlayDialogue(Model.Data.GetTutorial(9).dialogue);
			this.state.ProgressTutorial = 9;
		}
		
		// Pending completion is handled after intro and tutorial dialogues, so the confession
		// dialogue plays last.
		if (this.state.CurrentRoomCompletePending(this.roomInstance.state) == true) {
			Model.State.ProgressQuest ("ent_myroom", "quest_completeroom", this.roomInstance.data.confessionDialogue.code);
			this.RoomCompleted(this.roomInstance.state);
		}
	}

	IEnumerator CoIntroduce () {
		
		// The intro dialogue plays only once per room; the introduced flag is set after it
		// finishes.
		if (this.roomInstance.state.introduced)
			yield break;

		yield return this.uiDialogue.CoPlayDialogue(this.roomInstance.data.introDialogue);

		Model.State.SetRoomIntroduced(this.roomInstance);
	}

	void FurnitureFirstInteracted (FurnitureState state) {
		// Tier 0 dialogue plays on first interaction; an unknown code passes null to PlayDialogue.
		var dialogue = Model.Data.Furniture(state.code)?.tiers[0].dialogue;
		this.uiDialogue.PlayDialogue(dialogue);
	}

	void FurnitureUpdated (FurnitureState state) {
		var dialogue = Model.Data.Furniture(state.code)?.tiers[state.tier]?.dialogue;
		this.uiDialogue.PlayDialogue(dialogue);
	}

	void RoomCompleted (RoomState state) {
		// Ignores completion events for rooms other than the one shown.
		if (state != this.roomInstance.state)
			return;

		var dialogue = this.roomInstance.data.confessionDialogue;
		this.uiDialogue.PlayDialogue(dialogue);
	}

	void PlayLogDialogue(DialogueData dialogue) {
		StartCoroutine(this.CoPlayLogDialogue(dialogue));
	}

	/// <summary>
	/// Hides the tenant panel while the dialogue plays and shows it again afterward.
	/// </summary>
	IEnumerator CoPlayLogDialogue(DialogueData dialogue) {
		
		uiRoomTenant.Hide();

		yield return uiDialogue.CoPlayDialogue(dialogue);

		uiRoomTenant.Show(null);
	}

	void InteractTutorialFurniture () {
		if (this.roomRunner.Wandering)
			return;

		this.state.ActiveFurnitureTutorial(this.roomRunner.CurrentFurniture);
		this.roomRunner.BoostMovement();
		this.roomRunner.ConfirmInteractCurrentFurniture();
	}

	void OnRoomCompleteReady (RoomState state) {
		if (state == this.uiRoom.Room.state)
			StartCoroutine(this.CoAutoActivateRoomConfession());
	}

	/// <summary>
	/// Hides the love button, then waits 0.25 s and for any open dialogue to close before starting
	/// the confession.
	/// </summary>
	IEnumerator CoAutoActivateRoomConfession () {
		yield return true;
		this.uiRoom.btnLove.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.25f);
		while (this.uiDialogue.gameObject.activeSelf)
			yield return true;
		Model.State.ActivateRoomConfession(this.uiRoom.Room);
	}

	void OnRoomCompleted (RoomState state) {
		if (state == this.uiRoom.Room.state) {
			this.uiRoom.btnBack.gameObject.SetActive(true);
			this.uiRoom.groupFurnitureMarkers.SetActive(false);
			this.roomRunner.EnableWander();
		}
	}

	public void ReplayTutorial () {
		Model.State.RestartTutorial();
		Model.Scene.sceneMainroom.Transition();
	}
}
