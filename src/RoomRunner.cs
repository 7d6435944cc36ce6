/*
 * Drives the avatar inside a spawned room. SetupRoom copies the room asset, applies the
 * character's skin and starts CoRunning. CoRunning idles when there is no furniture, parks on a
 * single piece, or else loops forever, walking node paths to furniture in random order and waiting
 * at each. BoostMovement and ConfirmInteractCurrentFurniture change walking speed and visit length
 * through shared flags. EnableWander replaces the furniture loop with random walks between all
 * nodes, and walking pauses while the dialogue panel is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomRunner : MonoBehaviour {

	[System.Serializable]
	public class Settings {
		/// <summary>
		/// Times are in seconds and speed is in world units per second; boostedSpeedAmount is the
		/// extra fraction added while boosted, so 0.8 makes walking 1.8 times as fast.
		/// </summary>
		public float interactDuration = 3f;
		public float confirmInteractDuration = 17f;
		public float speed = 1f;
		public float boostedSpeedAmount = 0.8f;
		public float boostedSpeedDuration = 4f;
	}

	public Settings settings;
	public UIDialogue uiDialogue;
	[HideInInspector]public RoomInstance roomInstance;
	public AvatarPlayer avatarPlayer;

	FurnitureInstance currentFurniture;
	/// <summary>
	/// Keeps the skin-change handler from being added again when SetupRoom is called more than
	/// once.
	/// </summary>
	bool callbackHooked = false;
	bool confirmInteractCurrentFurniture;

	bool movementBoosting = false;

	bool wandering;

	public RoomInstance SetupRoom (RoomInstance roomInstance) {
		
		if (!this.callbackHooked) {
			this.callbackHooked = true;
			Model.State.onCharacterSkinChange += OnCharacterSkinChange;
		}

		this.roomInstance = Instantiate(roomInstance, transform);
		this.roomInstance.transform.localPosition = new Vector3(0f, 0f, 0.1f);

		// Uses the saved skin, or the character's default skin when none is saved.
		var skin = Model.State.GetCharacterCurrentSkin(roomInstance.data.character) ?? roomInstance.data.character.defaultSkin;
		this.SetSkin(skin);

		avatarPlayer.transform.localPosition = Vector3.zero;

		// Started by name so that EnableWander can stop it with StopCoroutine(string).
		StartCoroutine("CoRunning");

		return this.roomInstance;
	}

	void OnCharacterSkinChange (CharacterData character, CharacterDataSkin skin) {
		
		if (character != this.roomInstance.data.character)
			return;
		
		this.SetSkin(skin);
	}

	void SetSkin (CharacterDataSkin skin) {
		avatarPlayer.SetCharacterSkin(skin);
		// Also reskins every AvatarPlayer inside the room, inactive ones included.
		foreach (var avatarPlayer in this.roomInstance.GetComponentsInChildren<AvatarPlayer>(true))
			avatarPlayer.SetCharacterSkin(skin);
	}

	internal void ConfirmInteractCurrentFurniture () {
		this.confirmInteractCurrentFurniture = true;
	}

	public void BoostMovement () {
		// No boost while the avatar is at furniture; restarting the coroutine resets the boost
		// timer to the full duration.
		if (this.currentFurniture != null) return;
		StopCoroutine("CoBoostMovement");
		StartCoroutine("CoBoostMovement");
	}

	IEnumerator CoBoostMovement () {
		avatarPlayer.emote.Sweat = true;
		movementBoosting = true;
		var dt = settings.boostedSpeedDuration;
		while (dt > 0f) {
			dt -= Time.deltaTime;
			yield return true;
		}
		movementBoosting = false;
		avatarPlayer.emote.Sweat = false;
	}

	IEnumerator CoRunning () {
		
		// Picks by furniture count: none idles, one parks at it, and two or more loop over visits.
		if (this.roomInstance.FurnitureInstancesCount <= 0) {
			avatarPlayer.PlayIdle(true);
		}
		else if (this.roomInstance.FurnitureInstancesCount == 1) {
			yield return this.CoRunningSingleFurniture();
		}
		else {
			
			RoomInstance.Node current_node = this.roomInstance.startingNode;
			if (current_node == null)
				current_node = this.roomInstance.nodes[0];
			
			var temp = (Vector3) current_node.position;
			temp.z = avatarPlayer.transform.position.z;
			avatarPlayer.transform.position = temp;

			while (true) {
				
				var targets = this.roomInstance.GetRandomizedFurnitureNodes();
				// If the first random target is the piece the avatar stands at, it is swapped with
				// the last one, so that piece is not visited again straight away.
				if (targets[0].furnitureInstance == current_node.furnitureInstance) {
					var tmp = targets[0];
					targets[0] = targets[targets.Count - 1];
					targets[targets.Count - 1] = tmp;
				}

				foreach (var target_node in targets) {
					
					var path = this.roomInstance.CalculatePath(current_node, target_node);
					if (path == null)
						continue;

					this.currentFurniture = null;
					foreach (var node in path) {
						
						current_node = node;
						yield return this.AvatarWalk((Vector3) current_node.position);
					}

					this.currentFurniture = target_node.furnitureInstance;

					// The avatar is hidden for the visit while the furniture plays the
					// interaction, which is told whether the room is completed.
					avatarPlayer.gameObject.SetActive(false);
					this.currentFurniture.StartInteraction(this.roomInstance.state.completed);

					yield return this.CoWaitForInteract();

					this.currentFurniture.StopInteraction();
					Model.State.SaveToFile();

					avatarPlayer.gameObject.SetActive(true);
					this.currentFurniture = null;
				}
			}
		}
	}

	public bool Wandering {
		get {
			return this.wandering;
		}
	}

	public void EnableWander () {
		this.wandering = true;
		StopCoroutine("CoRunning");
		StartCoroutine(CoWander());
	}

	IEnumerator CoWander () {
		yield return true;

		// Ends the first furniture's interaction and shows the avatar again before wandering.
		var furniture = new List<FurnitureInstance>(this.roomInstance.FurnitureInstances)[0];
		furniture.StopInteraction();

		avatarPlayer.gameObject.SetActive(true);

		RoomInstance.Node current_node = this.roomInstance.startingNode;
		if (current_node == null)
			current_node = this.roomInstance.nodes[0];
		var temp = (Vector3) current_node.position;
		temp.z = avatarPlayer.transform.position.z;
		avatarPlayer.transform.position = temp;

		while (true) {
			
			var targets = this.roomInstance.GetRandomizedNodes();
			if (targets[0] == current_node) {
				var tmp = targets[0];
				targets[0] = targets[targets.Count - 1];
				targets[targets.Count - 1] = tmp;
			}

			foreach (var target_node in targets) {
				
				var path = this.roomInstance.CalculatePath(current_node, target_node);
				if (path == null)
					continue;
				
				foreach (var node in path) {
					current_node = node;
					yield return this.AvatarWalk((Vector3) current_node.position);
				}

				avatarPlayer.PlayIdle(true);
				// Idles for three seconds at each reached node.
				yield return new WaitForSeconds(3f);
			}
		}
	}

	IEnumerator CoRunningSingleFurniture () {
		
		this.currentFurniture = new List<FurnitureInstance>(this.roomInstance.FurnitureInstances)[0];

		avatarPlayer.gameObject.SetActive(false);
		this.currentFurniture.StartInteraction(false);

		// Never finishes, so CoRunning stays suspended here.
		while (true)
			yield return true;
	}

	/// <summary>
	/// Waits interactDuration; the first confirm during the wait adds confirmInteractDuration once,
	/// so 3 s becomes up to 20 s. Later confirms are ignored, and the flag is cleared before and
	/// after so that a stale confirm does not carry over.
	/// </summary>
	IEnumerator CoWaitForInteract () {
		this.confirmInteractCurrentFurniture = false;
		var dt = settings.interactDuration;
		var confirmInteract = false;
		while (dt > 0f) {
			dt -= Time.deltaTime;
			if (!confirmInteract && this.confirmInteractCurrentFurniture) {
				confirmInteract = true;
				dt += settings.confirmInteractDuration;
			}
			yield return true;
		}
		this.confirmInteractCurrentFurniture = false;
	}

	IEnumerator AvatarWalk (Vector3 target_position) {
		
		while (this.uiDialogue != null && this.uiDialogue.gameObject.activeSelf)
			yield return true;
		
		var source_position = this.avatarPlayer.transform.position;
		// Distance ignores z. With duration = distance / speed, 2 units at speed 1 take 2 s, or
		// about 1.1 s while boosted.
		var distance = ((Vector2)(target_position - source_position)).magnitude;
		// Flips horizontally to face the walk direction; the walk animation is told whether the
		// avatar heads upward.
		avatarPlayer.transform.localScale = new Vector3(target_position.x > source_position.x ? 1 : -1, 1f, 1f);
		avatarPlayer.PlayWalk(target_position.y > source_position.y);
		// A zero distance makes duration 0, so ratio stops being below 1 after the first frame and
		// the loop ends.
		var duration = distance / settings.speed;
		var ratio = 0f;
		while (ratio < 1f) {
			yield return true;
			while (this.uiDialogue != null && this.uiDialogue.gameObject.activeSelf)
				yield return true;
			ratio += Time.deltaTime / duration;
			if (this.movementBoosting) {
				ratio += Time.deltaTime / duration * settings.boostedSpeedAmount;
			}
			var current_position = Vector3.Lerp(source_position, target_position, ratio);
			avatarPlayer.transform.position = current_position;
		}
		avatarPlayer.transform.position = target_position;
	}

	public FurnitureInstance CurrentFurniture {
		get {
			return this.currentFurniture;
		}
	}
}
