/*
 * Serializable save data for rooms, furniture, characters and the player. PlayerState keeps its
 * lists as the serialized form and builds code-keyed dictionaries from them in Remap, which must
 * run after loading and before any lookup. Room, Furniture and Character return the stored entry
 * for a code, or create one and add it to both dictionary and list, so it gets saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class CharacterState {
	public string code;
	public string skin;
}

[System.Serializable]
public class FurnitureState {
	public string code;
	public int tier;
	public int exp;
	public float expRate;
	public bool interacted;
}

[System.Serializable]
public class PlayerState {

	[System.Serializable]
	public class Volume {
		/// <summary>
		/// These defaults apply to new saves and, through Remap, to loaded data without a volume
		/// block.
		/// </summary>
		public bool muted = false;
		public float bgm = 0.5f;
		public float sfx = 0.5f;
		public float voices = 0.5f;
	}

	public int hearts;
	public int stamina;
	public long recoveringTimestamp;
	public List<RoomState> roomStates = new List<RoomState>();
	public List<FurnitureState> furnitureStates = new List<FurnitureState>();
	public List<CharacterState> characterStates = new List<CharacterState>();
	public List<string> unlockedCollectible = new List<string>();
	public List<string> enabledProducts = new List<string>();
	public PlayerState.Volume volume = new PlayerState.Volume();

	/// <summary>
	/// Not serialized; Remap rebuilds them from the lists.
	/// </summary>
	[NonSerialized]Dictionary<string, RoomState> mapRoomState;
	[NonSerialized]Dictionary<string, FurnitureState> mapFurnitureState;
	[NonSerialized]Dictionary<string, CharacterState> mapCharacterState;

	public void Remap () {

		// Null fields, e.g. when absent from the loaded data, are replaced with empty defaults
		// before indexing.
		this.volume = volume ?? new PlayerState.Volume();
		
		this.roomStates = roomStates ?? new List<RoomState>();
		this.furnitureStates = furnitureStates ?? new List<FurnitureState>();
		this.characterStates = characterStates ?? new List<CharacterState>();

		// ToDictionary throws on a duplicate or null code, so each list must hold unique codes.
		this.mapRoomState = this.roomStates.ToDictionary(state => state.code, state => state);
		this.mapFurnitureState = this.furnitureStates.ToDictionary(state => state.code, state => state);
		this.mapCharacterState = this.characterStates.ToDictionary(state => state.code, state => state);

		if (this.mapRoomState == null)
			this.mapRoomState = new Dictionary<string, RoomState>();
		if (this.mapFurnitureState == null)
			this.mapFurnitureState = new Dictionary<string, FurnitureState>();
		if (this.mapCharacterState == null)
			this.mapCharacterState = new Dictionary<string, CharacterState>();

		this.unlockedCollectible = this.unlockedCollectible ?? new List<string>();
		this.enabledProducts = this.enabledProducts ?? new List<string>();
	}

	public RoomState Room (string code) {
		
		// A code not yet stored gets a new state with default values, added to map and list alike;
		// later calls with that code return the same object.
		var room = this.mapRoomState.TryGet(code);
		if (room != null)
			return room;

		room = new RoomState() { code = code };
		this.mapRoomState[code] = room;
		this.roomStates.Add(room);

		return room;
	}

	public FurnitureState Furniture (string code) {
		
		var furniture = this.mapFurnitureState.TryGet(code);
		if (furniture != null)
			return furniture;

		// A new furniture entry starts at tier 0 with no exp and not yet interacted.
		furniture = new FurnitureState() { code = code };
		this.mapFurnitureState[code] = furniture;
		this.furnitureStates.Add(furniture);

		return furniture;
	}

	public CharacterState Character (string code) {
		var character = this.mapCharacterState.TryGet(code);
		if (character != null)
			return character;

		character = new CharacterState() { code = code };
		this.mapCharacterState[code] = character;
		this.characterStates.Add(character);

		return character;
	}
}

[System.Serializable]
public class RoomState {
	public string code;
	public bool introduced;
	public bool completeReady;
	public bool completed;
}
