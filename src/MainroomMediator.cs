/*
 * Runs the main room scene: spawns the player's room through RoomRunner, links UI events to model
 * state, plays the intro dialogue once and handles room completion. Start is a coroutine, so room
 * setup and event wiring come first and the intro dialogue blocks next. Only after that do the
 * tenant panel and any completion handling run. Model events for furniture and rooms trigger
 * dialogue, and completion moves the runner from furniture visits to free wandering.
 */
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
		
		yield return true;
		
		this.targetRoom = GetRoom();
		// With no player room, it falls back to the debug room or, if that is unset, to the first
		// loaded RoomInstance whose character is named chr_brit.
		if (this.targetRoom == null) {
			
			#region Debug

			if (this.debugRoom == null)
				this.debugRoom = (RoomInstance) Resources.FindObjectsOfTypeAll(typeof(RoomInstance))
					.FirstOrDefault(instance => ((RoomInstance) instance).data.character.name == "chr_brit");

			this.targetRoom = this.debugRoom;

			#endregion
		}

		this.uiRoomTenant.onPlayDialogue += PlayLogDialogue;
		this.uiRoomTenant.onOpenGallery += this.uiGallery.Show;
		this.uiRoomTenant.onChangeSkin += this.uiRoomChangeSkin.Show;

		this.state = Model.State;

		if (this.roomInstance != null) {
			GameObject.DestroyImmediate(this.roomInstance.gameObject);
			this.roomInstance = null;
		}

		// SetupRoom spawns a copy of the target and starts the avatar routine; every later call
		// here uses that copy, not the target.
		this.roomInstance = this.roomRunner.SetupRoom(this.targetRoom);
		// Rooms without their own track play the default music.
		if (this.roomInstance.data.bgm != null)
			Model.Audio.PlayBGM(this.roomInstance.data.bgm);
		else {
			Model.Audio.PlayBGM();
		}

		this.uiDialogue.Hide();
		this.uiRoom.SetupRoomInstance(this.roomInstance);

		this.uiRoom.onTap += InteractTutorialFurniture;
		this.uiRoom.onFurnitureSelected += this.uiRoomFurnitureInfo.Show;
		this.uiRoom.onQuit += () => Model.Scene.sceneMainmenu.Transition();
		this.uiRoom.onLog += () => this.uiRoomTenant.Show(this.roomInstance);
		this.uiRoom.onConfirmLove += () => Model.State.ActivateRoomConfession(this.roomInstance);
		this.uiRoom.onSettings += this.uiSoundSetting.Show;

		// onRoomCompleted gets two handlers: OnRoomCompleted switches the UI and starts wandering,
		// and RoomCompleted plays the confession dialogue.
		this.state.onFurnitureFirstInteract += FurnitureFirstInteracted;
		this.state.onFurnitureStateLevelup += FurnitureUpdated;
		this.state.onRoomCompleteReady += OnRoomCompleteReady;
		this.state.onRoomCompleted += OnRoomCompleted;
		this.state.onRoomCompleted += RoomCompleted;

		if (this.state.Volume != null) {
			uiSoundSetting.sliderBGM.value = this.state.Volume.bgm;
			uiSoundSetting.sliderSFX.value = this.state.Volume.sfx;
			uiSoundSetting.sliderVoices.value = this.state.Volume.voices;
		}
			
		yield return this.CoIntroduce();

		uiRoom.groupFurnitureMarkers.SetActive(true);
		uiRoomTenant.Show(roomInstance);
		
		// A room completed on an earlier visit gets the completed UI and wandering at once; its
		// confession is not replayed, because RoomCompleted is not called here.
		if (this.roomInstance.state.completed) OnRoomCompleted(this.roomInstance.state);
		// Pending completion is handled after the intro dialogue, so the confession dialogue plays
		// last.
		if (this.roomInstance.state.completeReady && !this.roomInstance.state.completed) {
			Model.State.ActivateRoomConfession(this.roomInstance);
		}
	}

	/// <summary>
	/// This scene only ever shows the player's own room.
	/// </summary>
	RoomInstance GetRoom () {
		return Model.State.MainPlayerRoom.instance;
	}

	/// <summary>
	/// Plays the intro only while the room is not yet introduced; the flag is set only after the
	/// dialogue ends.
	/// </summary>
	IEnumerator CoIntroduce () {
		
		if (this.roomInstance.state.introduced)
			yield break;

		yield return this.uiDialogue.CoPlayDialogue(this.roomInstance.data.introDialogue);

		Model.State.SetRoomIntroduced(this.roomInstance);
	}

	void FurnitureFirstInteracted (FurnitureState state) {
		// A first interaction plays tier 0's dialogue; an unknown furniture code gives null
		// through ?., and that null is passed on to PlayDialogue as is.
		var dialogue = Model.Data.Furniture(state.code)?.tiers[0].dialogue;
		this.uiDialogue.PlayDialogue(dialogue);
	}

	void FurnitureUpdated (FurnitureState state) {
		// After a level-up, tier indexes the new tier, e.g. reaching tier 2 plays
		// tiers[2].dialogue.
		var dialogue = Model.Data.Furniture(state.code)?.tiers[state.tier]?.dialogue;
		this.uiDialogue.PlayDialogue(dialogue);
	}

	void RoomCompleted (RoomState state) {
		if (state != this.roomInstance.state)
			return;

		var dialogue = this.roomInstance.data.confessionDialogue;
		this.uiDialogue.PlayDialogue(dialogue);
	}

	void PlayLogDialogue(DialogueData dialogue) {
		StartCoroutine(this.CoPlayLogDialogue(dialogue));
	}

	IEnumerator CoPlayLogDialogue(DialogueData dialogue) {
		
		uiRoomTenant.Hide();

		yield return uiDialogue.CoPlayDialogue(dialogue);

		uiRoomTenant.Show(null);
	}

	/// <summary>
	/// Taps are ignored once the avatar wanders. A tap during a furniture visit extends that visit,
	/// while between visits BoostMovement speeds up the walk instead.
	/// </summary>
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
	/// Waits a frame, hides the love button, then waits 0.25 s and until no dialogue is open before
	/// triggering the confession, so it does not cut into a running dialogue.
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

	/// <summary>
	/// Resets tutorial state and reloads this scene.
	/// </summary>
	public void ReplayTutorial () {
		Model.State.RestartTutorial();
		Model.Scene.sceneMainroom.Transition();
	}
}
