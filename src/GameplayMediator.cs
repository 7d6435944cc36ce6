/*
 * Runs the room scene. Start copies the selected room through RoomRunner, wires UI events and
 * ModelState events to handlers, then opens the tenant panel and starts dialogue. Taps go to
 * InteractFurniture, which spends stamina through ModelState.ActiveFurniture; ModelState events
 * then choose dialogues for first touches, level-ups and completion. Confession runs in order:
 * onRoomCompleteReady, a wait for the dialogue to close, ActivateRoomConfession, then
 * onRoomCompleted plays the confession dialogue.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityPickers;

public class GameplayMediator : MonoBehaviour
{
	public UIRoom uiRoom;
	public UIRoomFurnitureInfo uiRoomFurnitureInfo;
	public UIRoomTenant uiRoomTenant;
	public RoomRunner roomRunner;
	public AvatarPlayer avatarPlayer;
	public UIDialogue uiDialogue;
	public UISoundSetting uiSoundSetting;
	public UIGallery uiGallery;
	public UIRoomChangeSkin uiRoomChangeSkin;

	ModelState state;

	[AssetPicker("")]
	public RoomInstance debugRoom;

	RoomInstance targetRoom;
	RoomInstance roomInstance;

	public RoomInstance GameplayRoomInstance => roomInstance;

	IEnumerator Start()
	{
		state = Model.State;
		
		// Gameplay runs on the copy that RoomRunner makes of the room chosen in the main menu.
		roomInstance = roomRunner.SetupRoom(Model.Session.currentRoom.instance);

		UITransition.TransitionFromScene();

		uiRoom.SetupRoomInstance(roomInstance);
		uiRoom.onTap += InteractFurniture;
		uiRoom.onFurnitureSelected += uiRoomFurnitureInfo.Show;
		uiRoom.onQuit += () => Model.Scene.sceneMainmenu.Transition();
		uiRoom.onLog += ShowTenant;
		uiRoom.onBanter += Banter;
		uiRoom.onConfirmLove += ActivateConfession;
		uiRoom.onSettings += uiSoundSetting.Show;
		uiRoomTenant.onPlayDialogue += PlayLogDialogue;
		uiRoomTenant.onOpenGallery += uiGallery.Show;
		uiRoomTenant.onChangeSkin += uiRoomChangeSkin.Show;

		state.onFurnitureStateLevelup 		+= FurnitureUpdated;
		state.onFurnitureFirstInteract		+= FurnitureFirstInteracted;
		state.onRoomCompleted				+= RoomCompleted;
		// Confession starts once the level-up's dialogue has closed.
		state.onRoomCompleteReady			+= (room) => {StartCoroutine(CoActivateConfession());};

		yield return true;

		uiRoomTenant.Show(roomInstance);

		// The intro dialogue plays until the tutorial is complete; after that, the one-time room
		// intro plays, and banter once the room has been introduced.
		if(!state.TutorialComplete)
		{
			uiDialogue.PlayDialogue(roomInstance.data.introDialogue);
		}
		else
		{
			if(roomInstance.state.introduced) Banter();
			StartCoroutine(CoIntroduce());
		}
	}

	void Banter()
	{
		var roomData = roomInstance.data;
		if(roomData.banterDialogues == null || roomData.banterDialogues.Count <= 0) return;

		// Random.Range with ints excludes the max, so with 3 banters the index is 0, 1 or 2.
		var dialogue = roomData.banterDialogues[UnityEngine.Random.Range(0, roomData.banterDialogues.Count)];

		if(dialogue != null)
		{
			uiDialogue.PlayDialogue(dialogue);
		}
	}

	IEnumerator CoIntroduce()
	{
		// If the room is already introduced, nothing plays here because Start has played banter
		// instead.
		if(roomInstance.state.introduced) yield break;

		yield return uiDialogue.CoPlayDialogue(roomInstance.data.introDialogue);
		Model.State.SetRoomIntroduced(roomInstance);
	}

	void FurnitureFirstInteracted(FurnitureState state)
	{
		var data = Model.Data.Furniture(state.code);
		// tiers[0] holds the first-interaction line; an unknown code passes a null dialogue
		// through the null-conditional chain.
		uiDialogue.PlayDialogue(data?.tiers[0].dialogue);
	}

	void FurnitureUpdated(FurnitureState state)
	{
		var data = Model.Data.Furniture(state.code);
		// LevelupFurniture increments the tier before raising the event, so this plays the new
		// tier's dialogue; for example, going from tier 0 to 1 plays tiers[1].
		uiDialogue.PlayDialogue(data?.tiers[state.tier]?.dialogue);
	}

	void ShowTenant()
	{
		uiRoomTenant.Show(roomInstance);
	}

	void ActivateConfession() => Model.State.ActivateRoomConfession(roomInstance);

	IEnumerator CoActivateConfession()
	{
		while(uiDialogue.gameObject.activeSelf) yield return true;
		ActivateConfession();
	}

	void RoomCompleted(RoomState state)
	{
		// Completion events for any other room are ignored.
		if(state != roomInstance.state) return;
		var data = roomInstance.data.confessionDialogue;
		uiDialogue.PlayDialogue(data);
	}

	void PlayLogDialogue(DialogueData dialogue)
	{
		StartCoroutine(CoPlayLogDialogue(dialogue));
	}

	IEnumerator CoPlayLogDialogue(DialogueData dialogue)
	{
		uiRoomTenant.Hide();
		yield return uiDialogue.CoPlayDialogue(dialogue);
		uiRoomTenant.Show(null);
	}

	void InteractFurniture()
	{
		// Taps while the runner is wandering are ignored; otherwise the model update comes before
		// the runner's boost and confirm.
		if(this.roomRunner.Wandering) return;
		state.ActiveFurniture(roomRunner.CurrentFurniture);
		roomRunner.BoostMovement();
		roomRunner.ConfirmInteractCurrentFurniture();
	}
}
