/*
 * Holds the game's data asset lists and, in Awake, builds name-keyed maps for rooms, furniture and
 * characters, so a lookup code is an asset name. GetAllData is an editor context-menu action that
 * refills four of the lists from FindAllAssets.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ModelData : MonoBehaviour, ISerializationCallbackReceiver
{
	public RuleData rule;
	public List<RoomData> rooms;
	public List<FurnitureData> furnitures;
	public List<CharacterData> characters;
	public List<CollectibleData> collectibles;
	public List<GumroadData> gumroadProducts;

	private Dictionary<string, RoomData> mapRooms;
	private Dictionary<string, FurnitureData> mapFurnitures;
	private Dictionary<string, CharacterData> mapCharacters;

	[ContextMenu("Auto collect data")]
	public void GetAllData()
	{
		this.rooms			= FindAllAssets.Find<RoomData>();
		this.furnitures		= FindAllAssets.Find<FurnitureData>();
		this.characters  	= FindAllAssets.Find<CharacterData>();
		this.collectibles	= FindAllAssets.Find<CollectibleData>();
	}	

	public void OnAfterDeserialize() { }
	public void OnBeforeSerialize() { }

	void Awake()
	{
		// ToDictionary throws on a duplicate name, so asset names must be unique within each list.
		this.mapRooms 		= rooms.ToDictionary(room => room.name);
		this.mapFurnitures	= furnitures.ToDictionary(furniture => furniture.name);
		this.mapCharacters 	= characters.ToDictionary(character => character.name);
	}

	public RoomData Room(string code)
	{
		return mapRooms.TryGet(code);
	}	

	public FurnitureData Furniture(string code)
	{
		return mapFurnitures.TryGet(code);	
	}

	public CharacterData Character(string code)
	{
		return mapCharacters.TryGet(code);	
	}

	public CharacterDataSkin CharacterSkin(string characterCode, string skinCode)
	{
		var character = Character(characterCode);
		// Unity's bool check returns null for a missing character before the skins are searched;
		// an unmatched skin name also gives null from Find.
		if(!character) return null;
		return character.skins.Find(s => s.name == skinCode);	
	}
}
