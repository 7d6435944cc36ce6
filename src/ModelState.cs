/*
 * Owns the PlayerState, which is loaded from save.sav in Awake or created with starting hearts and
 * full stamina, and saves it after changes such as level-ups, first interactions and unlocks. Taps
 * spend stamina and add furniture exp and hearts. A tier with full exp and enough hearts levels
 * up, and once every furniture in a room is at its top tier the room becomes ready to confess,
 * then completed. Stamina refills in one step once a recovery timestamp passes, and a tutorial
 * path uses a separate in-memory stamina and heart pool. Hearts also buy weighted gacha
 * collectibles, which together with Gumroad product codes decide the unlocked characters.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ModelState : MonoBehaviour
{
	/// <summary>
	/// Stamina and hearts for the tutorial, kept only in memory and reset by RestartTutorial; each
	/// tutorial tap is worth HEART_PER_TAP.
	/// </summary>
	public class TutorialResourceState
	{
		public const int HEART_PER_TAP = 2;
		public int max_stamina = 20;
		public int stamina = 20;
		public int heart = 0;
	}

	public Action<FurnitureState> onFurnitureStateUpdated;
	public Action<FurnitureState> onFurnitureStateLevelup;
	public Action<FurnitureState> onFurnitureFirstInteract;
	public Action<RoomState> onRoomCompleteReady;
	public Action<RoomState> onRoomCompleted;

	public Action<float> onEnergyRatioChange;
	public Action<long> onNewEnergyRecoverTimestamp;

	public Action<int> onHeartCollected;
	public Action<int> onPlayerHeartSpent;

	public Action<CharacterData, CharacterDataSkin> onCharacterSkinChange;

	[SerializeField] 
	private RuleData rule;
	
	[SerializeField] 
	private RoomData mainPlayerRoom;
	
	[SerializeField] 
	private FurnitureData mainPlayerFurniture;

	[SerializeField]
	private CharacterData mcCharacter;

	/// <summary>
	/// Replaced by the loaded or newly created state in DeserializeProgress.
	/// </summary>
	private PlayerState playerState = new PlayerState();

	/// <summary>
	/// Rebuilt from the saved names and product codes in CollectUnlockedContents, and grown by
	/// UnlockContent and EnableGumroadProduct.
	/// </summary>
	private HashSet<CharacterData> unlockedCharacters = new HashSet<CharacterData>();
	private HashSet<CollectibleData> unlockedCollectibles = new HashSet<CollectibleData>();

	public Action<CollectibleData> collectibleUnlocked;

	public Action<float> onTutorialEnergyRatioChange;
	public Action<int> onTutorialHeartCollected;
	public Action<int> onTutorialPlayerHeartSpent;

	public RoomState RoomState(string code) => playerState.Room(code);
	public RoomState RoomState(RoomData data) => RoomState(data?.name);

	public FurnitureState FurnitureState(string code) => playerState.Furniture(code);
	public FurnitureState FurnitureState(FurnitureData data) => FurnitureState(data?.name);

	public CharacterState CharacterState(string code) => playerState.Character(code);

	public CharacterDataSkin GetMainCharacterCurrentSkin() => GetCharacterCurrentSkin(this.mcCharacter.name);
	public CharacterDataSkin GetCharacterCurrentSkin(CharacterData data) => GetCharacterCurrentSkin(data.name);
	/// <summary>
	/// When there is no character state or no chosen skin, this falls back to the character's
	/// default skin.
	/// </summary>
	public CharacterDataSkin GetCharacterCurrentSkin(string characterCode)
	{
		var characterState = CharacterState(characterCode);
		var skinCode = characterState?.skin;
		if(skinCode == null) return Model.Data.Character(characterCode).defaultSkin;
		return Model.Data.CharacterSkin(characterCode, skinCode);
	}	

	/// <summary>
	/// Multiplying by 1f forces float division, so 15 stamina out of 20 gives 0.75.
	/// </summary>
	public float StaminaLeftRatio => playerState.stamina * 1f / rule.maxStamina;

	public long RecoveryTimeStamp => playerState.recoveringTimestamp;

	void Awake()
	{
		DeserializeProgress();
	}

	static string PLAYER_STATE_SAVE_FILE_NAME = "save.sav";

	void DeserializeProgress()
	{
		// A null result is treated as no save, so a fresh state is created and written at once.
		var playerState = FileSerializer.DeserializeFromFile<PlayerState>(PLAYER_STATE_SAVE_FILE_NAME);
		if(playerState == null)
		{
			playerState = new PlayerState();
			playerState.hearts  = rule.startingHearts;
			playerState.stamina = rule.maxStamina;
			this.playerState = playerState;
			this.SaveToFile();
		}

		this.playerState = playerState;
		playerState.Remap();
	}

	public void SaveToFile()
	{
		FileSerializer.SerializeToFile(PLAYER_STATE_SAVE_FILE_NAME, playerState);
	}

	public RoomData MainPlayerRoom => mainPlayerRoom;

	public bool TutorialComplete 
	{
		get
		{
			var state = playerState.Room(mainPlayerRoom.name);	
			return state != null && state.completed;	
		}
	}
	
	public CharacterData MainCharacterData => mcCharacter;

	public void SelectCharacterSkin(CharacterData characterData, CharacterDataSkin characterDataSkin)
	{
		SelectCharacterSkin(characterData.name, characterDataSkin.name);
	}

	public void SelectCharacterSkin(string characterCode, string skinCode)
	{
		var characterState = this.CharacterState(characterCode);
		characterState.skin = skinCode;
		this.SaveToFile();
		onCharacterSkinChange?.Invoke(Model.Data.Character(characterCode), Model.Data.CharacterSkin(characterCode, skinCode));
	}

	IEnumerator Start()
	{
		ClearCallbackOnSceneLoad.Setup(this);
		CollectUnlockedContents();

		// Waits a frame so that handlers added in other components' Start methods receive the
		// initial energy ratio and recovery time.
		yield return true;

		onEnergyRatioChange?.Invoke(playerState.stamina 
									* 1f / rule.maxStamina);
		
		onNewEnergyRecoverTimestamp?.Invoke(playerState.recoveringTimestamp);
	}

	public void ActiveFurniture(FurnitureInstance instance)
	{
		if(instance == null) return;
		if(this.playerState.stamina <= 0) return;

		var data  = instance.data;
		var state = instance.state;

		var tap = Model.Rule.gainPerTap;

		// Worked case: gainPerTap 5 with 3 stamina spends 3; a tier needing 10 exp that is at 8
		// reaches 10 (capped) with expRate 1.0, and hearts rise by 3.
		tap = Mathf.Min(tap, this.playerState.stamina);

		this.playerState.stamina -= tap;

		// Exp stops at the tier's requirement, but hearts are still earned after it is full.
		if(state.expRate < 1f)
		{
			var tierData = data.tiers[state.tier];

			state.exp += tap;
			state.exp = Mathf.Min(state.exp, tierData.exp);
			state.expRate = state.exp * 1f / tierData.exp; 
		}

		playerState.hearts += tap;
		ResetRecoveryTime();

		this.onFurnitureStateUpdated?.Invoke(state);
		this.onEnergyRatioChange?.Invoke(playerState.stamina 
										* 1f / rule.maxStamina);
		this.onHeartCollected?.Invoke(tap);

		// Only the first tap on each furniture raises onFurnitureFirstInteract and saves; later
		// taps are not saved here.
		if(!state.interacted)
		{
			state.interacted = true;
			this.onFurnitureFirstInteract?.Invoke(state);
			SaveToFile();
		}
	}

	public void SetRoomIntroduced(RoomInstance instance)
	{
		instance.state.introduced = true;
		SaveToFile();
	}

	public void LevelupFurniture(FurnitureInstance instance)
	{
		var data  = instance.data;
		var state = instance.state;
		// state.tier must be a valid index into tiers, because the cost is read before the checks.
		var requiredHeart = data.tiers[state.tier].upgradeCost;

		if(state.expRate < 1f) return;
		if(playerState.hearts < requiredHeart) return;

		// The top tier cannot level up: with 3 tiers, tier 2 returns here while tier 1 goes to 2.
		if(state.tier >= data.tiers.Count - 1) return;

		playerState.hearts -= requiredHeart;

		state.exp = 0;
		state.expRate = 0f;
		// Exp restarts at 0 for the next tier before the level-up event, so listeners see the new
		// tier.
		state.tier ++;

		this.onPlayerHeartSpent?.Invoke(requiredHeart);
		this.onFurnitureStateLevelup?.Invoke(state);

		// Sets completeReady and raises onRoomCompleteReady if this was the last furniture below
		// its top tier.
		CheckRoomConfessionStatus(instance.Room);
	
		SaveToFile();
	}

	public void RestartTutorial()
	{
		// Resets the tutorial pool and the main room and furniture progress to their starting
		// values; this reset is not saved here.
		tutorialResourceState = new TutorialResourceState();

		var room		= RoomState(mainPlayerRoom);
		var furniture	= FurnitureState(mainPlayerFurniture);
	
		room.completed		= room.completeReady 
							= room.introduced = false;

		furniture.exp		= 0;
		furniture.expRate	= 0f;
		furniture.interacted = false;
		furniture.tier		= 0;
	}	

	public void ActiveFurnitureTutorial(FurnitureInstance instance)
	{
		if(instance == null) return;
		// Only the main player furniture responds during the tutorial.
		if(instance.data != mainPlayerFurniture) return;
		if(this.tutorialResourceState.stamina <= 0) return;

		var data  = instance.data;
		var state = instance.state;

		// Tutorial taps use a fixed 2 per tap and do not touch the recovery timer or the player's
		// hearts.
		var tap = TutorialResourceState.HEART_PER_TAP;

		tap = Mathf.Min(tap, tutorialResourceState.stamina);

		tutorialResourceState.stamina -= tap;

		if(state.expRate < 1f)
		{
			var tierData = data.tiers[state.tier];

			state.exp += tap;
			state.exp = Mathf.Min(state.exp, tierData.exp);
			state.expRate = state.exp * 1f / tierData.exp; 
		}

		tutorialResourceState.heart += tap;

		onTutorialEnergyRatioChange?.Invoke(tutorialResourceState.stamina 
										* 1f / tutorialResourceState.max_stamina);
		
		this.onFurnitureStateUpdated?.Invoke(state);
		this.onTutorialHeartCollected?.Invoke(tap);

		if(!state.interacted)
		{
			state.interacted = true;
			this.onFurnitureFirstInteract?.Invoke(state);
			SaveToFile();
		}
	}

	public ModelState.TutorialResourceState tutorialResourceState = new ModelState.TutorialResourceState();

	public void LevelupTutorialFurniture(FurnitureInstance instance)
	{
		var data  = instance.data;
		var state = instance.state;
		var requiredHeart = data.tiers[state.tier].upgradeCost;

		if(state.expRate < 1f) return;
		if(tutorialResourceState.heart < requiredHeart) return;

		if(state.tier >= data.tiers.Count - 1) return;

		tutorialResourceState.heart -= requiredHeart;

		state.exp = 0;
		state.expRate = 0f;
		state.tier ++;

		this.onTutorialPlayerHeartSpent?.Invoke(requiredHeart);
		this.onFurnitureStateLevelup?.Invoke(state);

		// Shares the confession check with the normal path, so finishing the tutorial room uses
		// the same ready-then-complete flow.
		CheckRoomConfessionStatus(instance.Room);
	
		SaveToFile();
	}

	public void CheckRoomConfessionStatus(RoomInstance room)
	{
		if(room == null) return;
		
		var state = room.state;
		if(state == null) return;
		// An already ready or completed room returns here, so onRoomCompleteReady fires at most
		// once per room state.
		if(state.completeReady || state.completed) return;

		foreach(var furniture in room.FurnitureInstances)
		{
			// Any furniture below its last tier stops the check, so a room with no furniture
			// becomes ready at once.
			if(furniture.state.tier < furniture.data.tiers.Count - 1) return;
		}

		// Can confess
		state.completeReady = true;
		onRoomCompleteReady?.Invoke(state);
	}

	public void ActivateRoomConfession(RoomInstance room)
	{
		if(room == null) return;
		
		var state = room.state;
		if(state == null) return;
		// Requires CheckRoomConfessionStatus to have marked the room ready, and completes it only
		// once.
		if(!state.completeReady || state.completed) return;

		state.completed = true;
	
		onRoomCompleted?.Invoke(state);

		SaveToFile();
	}

	void ResetRecoveryTime()
	{
		// A timer that is still running is left as is, so taps during recovery do not push it
		// back.
		if(playerState.recoveringTimestamp > DateTime.Now.Ticks) return;
		// TimeSpan ticks are 100 ns, 10,000,000 per second, so recoveringTime 300 sets the
		// deadline five minutes ahead.
		playerState.recoveringTimestamp = DateTime.Now.Ticks + System.TimeSpan.TicksPerSecond * Model.Rule.recoveringTime;
		onNewEnergyRecoverTimestamp?.Invoke(playerState.recoveringTimestamp);
	}
	
	void Update()
	{
		// Refills stamina to full in one step, not point by point, once the deadline passes with
		// stamina below max.
		if(playerState.recoveringTimestamp < DateTime.Now.Ticks
			&& playerState.stamina < rule.maxStamina)
		{
			playerState.stamina = rule.maxStamina;
			onEnergyRatioChange?.Invoke(playerState.stamina 
										* 1f / rule.maxStamina);
			
			onNewEnergyRecoverTimestamp?.Invoke(playerState.recoveringTimestamp);
		}		
	}

	public int PlayerHeartCount => playerState.hearts;

	public bool CollectibleAvailable()
	{
		return this.unlockedCollectibles.Count < Model.Data.collectibles.Count;
	}

	public bool CharacterUnlocked(CharacterData character)
	{
		// Characters that are not locked by default always count as unlocked.
		return !character.defaultLocked || this.unlockedCharacters.Contains(character);
	}

	public bool CollectibleUnlocked(CollectibleData collectible)
	{
		return this.unlockedCollectibles.Contains(collectible);
	}

	public void EnableGumroadProduct(string productCode)
	{
		var product = Model.Data.gumroadProducts.Find(p => p.productCode == productCode);
		if(product == null) return;
		// The code is saved, so CollectUnlockedContents unlocks the characters again on the next start.
		if(!playerState.enabledProducts.Contains(productCode)) playerState.enabledProducts.Add(productCode);
		unlockedCharacters.UnionWith(product.unlockCharacterList);
		SaveToFile();
	}

	public void UnlockContent(CollectibleData data)
	{
		if(unlockedCollectibles.Contains(data)) return;
		// Stores the name for saving but does not save it; GachaCollectible saves after calling
		// this.
		playerState.unlockedCollectible.Add(data.name);

		unlockedCollectibles.Add(data);
		if(data.unlockCharacter) unlockedCharacters.Add(data.targetCharacter);

		collectibleUnlocked?.Invoke(data);
	}

	void CollectUnlockedContents()
	{
		unlockedCharacters.Clear();
		// Saved names with no matching collectible in Model.Data are ignored.
		var unlockedSet = new HashSet<string>(playerState.unlockedCollectible);
		unlockedCollectibles = new HashSet<CollectibleData>();
		foreach(var collectible in Model.Data.collectibles)
		{
			if(unlockedSet.Contains(collectible.name))
			{
				unlockedCollectibles.Add(collectible);
			}			
		}

		foreach(var collectible in unlockedCollectibles)
		{
			if(!collectible.unlockCharacter) continue;
			unlockedCharacters.Add(collectible.targetCharacter);
		}

		foreach(var product in Model.Data.gumroadProducts)
		{
			if(playerState.enabledProducts.Contains(product.productCode)) unlockedCharacters.UnionWith(product.unlockCharacterList);
		}
	}

	public void GachaCollectible()
	{
		// Returns without charging when everything is unlocked or when hearts are below gachaCost.
		if(!CollectibleAvailable()) return;

		var gachaCost = Model.Rule.gachaCost;
		if(gachaCost > playerState.hearts) return;

		var availables = new List<CollectibleData>();
		foreach(var data in Model.Data.collectibles)
		{
			if(this.unlockedCollectibles.Contains(data)) continue;

			// Character-unlocking collectibles enter the pool once, regardless of rarity and
			// without needing their character unlocked.
			if(data.unlockCharacter) 
			{
				availables.Add(data);
				continue;
			}

			if(!CharacterUnlocked(data.targetCharacter)) continue;

			// Weighting: rarity up to 2 gets 3 entries, rarity 3–4 gets 2, and higher rarity gets
			// 1; with one rarity-1 item and one rarity-5 item, the odds are 3/4 and 1/4.
			if(data.rarity <= 2) 
			{
				availables.Add(data);
				availables.Add(data);
				availables.Add(data);
			}
			else if(data.rarity <= 4) 
			{
				availables.Add(data);
				availables.Add(data);
			}
			else
				availables.Add(data);
		}

		// An empty pool costs nothing.
		if(availables.Count <= 0) return;

		playerState.hearts -= gachaCost;
		onPlayerHeartSpent?.Invoke(gachaCost);

		var collectible = availables[UnityEngine.Random.Range(0, availables.Count)];
		UnlockContent(collectible);
		SaveToFile();
	}

	public PlayerState.Volume Volume => this.playerState.volume;
	public Action<PlayerState.Volume> onVolumeUpdated;

	/// <summary>
	/// Volume edits reach listeners such as AudioSourceWrapper only when NotifyUpdateVolume is
	/// called.
	/// </summary>
	public void NotifyUpdateVolume() => onVolumeUpdated?.Invoke(this.playerState.volume);
}
