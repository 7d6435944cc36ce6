// The game's assets as placeholder content in plain code, standing in for the asset files that
// Unity would load: rule, characters and skins, rooms with furniture, dialogues, collectibles and
// the licence product. Art and sound are blank placeholders (named empty sprites and clips).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Its constructor builds every asset in dependency order. Characters come before rooms,
    /// because Room reads character.defaultSkin. Showcase comes after mc and anna, whose skins and
    /// portrait it uses. The main room is built first among rooms, so its desk is furnitures[0].
    /// </summary>
    public class Content
    {
        public RuleData rule;
        public CharacterData mc, anna, bea;
        public RoomData mainRoom, annaRoom, beaRoom;
        public FurnitureData tutorialFurniture;
        /// <summary>
        /// Filled as a side effect of Room, in build order.
        /// </summary>
        public List<RoomData> rooms = new List<RoomData>();
        /// <summary>
        /// Filled as a side effect of Furniture, which Room calls for each item, so entries follow
        /// room order.
        /// </summary>
        public List<FurnitureData> furnitures = new List<FurnitureData>();
        public List<CollectibleData> collectibles = new List<CollectibleData>();
        public GumroadData product;
        public DialogueData showcase;
        public AudioClip bgm;
        /// <summary>
        /// Holds one entry per value of the preset type enum.
        /// </summary>
        public List<ModelAudio.Preset> presets = new List<ModelAudio.Preset>();
        public RuntimeAnimatorController panelController, dialogueController, transitionController;

        public Content()
        {
            rule = Asset<RuleData>("rule");
            rule.linkPatreon = "https://www.patreon.com/example";
            rule.linkTwitter = "https://twitter.com/example";
            rule.messageNews = "Welcome! New tenants are moving in soon.";
            bgm = Clip("bgm_main", 60);
            // NONE gets a null clip. Every other value gets a half-second clip named after it,
            // such as "sfx_BUTTON".
            foreach (ModelAudio.Preset.Type type in Enum.GetValues(typeof(ModelAudio.Preset.Type)))
                presets.Add(new ModelAudio.Preset { type = type, clip = type == ModelAudio.Preset.Type.NONE ? null : Clip("sfx_" + type, 0.5f) });
            // Only the Hide state carries a DisableOnFinish behaviour.
            panelController = Controller("panel", ("Show", 0.3f, false), ("Hide", 0.3f, true));
            dialogueController = Controller("dialogue", ("Hide", 0.2f, true));
            // Maps the "hide" trigger onto the controller's only state.
            dialogueController.triggers["hide"] = "Hide";
            transitionController = Controller("transition", ("FadeIn", 0.5f, false), ("FadeOut", 0.8f, false));

            // The arguments are asset name, display name, locked flag and skins; the first skin
            // becomes the default. Only Bea starts locked, and she is also the character the
            // product and the col_bea collectible unlock.
            mc = Character("chr_mc", "You", false, Skin("skin_mc_alex", "Alex"), Skin("skin_mc_sam", "Sam"));
            anna = Character("chr_anna", "Anna", false, Skin("skin_anna_casual", "Anna"), Skin("skin_anna_formal", "Anna (formal)"));
            bea = Character("chr_bea", "Bea", true, Skin("skin_bea_casual", "Bea"), Skin("skin_bea_sport", "Bea (sport)"));

            // Built before mainRoom so it can replace the main room's generic intro just below.
            showcase = Showcase();
            // The desk sits at node 1 with two tiers; node 0 is left free as the starting node.
            mainRoom = Room("room_mc", mc, new[] { (0f, 0f), (1f, 0f), (1f, 1f) }, (1, "fnt_desk", "Desk", 2));
            // Valid only because the main room is the first room built, so its desk was appended
            // first.
            tutorialFurniture = furnitures[0];
            // Overwrites the intro dialogue Room just generated.
            mainRoom.introDialogue = showcase;
            annaRoom = Room("room_anna", anna, new[] { (0f, 0f), (1f, 0f), (2f, 0f) }, (1, "fnt_sofa", "Sofa", 3), (2, "fnt_lamp", "Lamp", 3));
            annaRoom.bgm = Clip("bgm_anna", 90);
            beaRoom = Room("room_bea", bea, new[] { (0f, 0f), (1f, 0f), (1f, 1f), (0f, 1f) }, (1, "fnt_bed", "Bed", 3), (2, "fnt_piano", "Piano", 3), (3, "fnt_plant", "Plant", 3));

            // The arguments are asset name, target character, whether it unlocks that character,
            // and rarity; only col_bea unlocks one.
            collectibles.Add(Collectible("col_bea", bea, true, 5));
            collectibles.Add(Collectible("col_anna_beach", anna, false, 1));
            collectibles.Add(Collectible("col_anna_cafe", anna, false, 4));
            collectibles.Add(Collectible("col_bea_gym", bea, false, 3));

            product = Asset<GumroadData>("product_bea");
            product.productCode = "PRODUCT_PERMALINK_PLACEHOLDER";
            // The product unlocks Bea, the character that starts locked.
            product.unlockCharacterList.Add(bea);
        }

        /// <summary>
        /// Creates an in-memory ScriptableObject whose name, set here, is the only identity it
        /// gets.
        /// </summary>
        public static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// The sprite carries a name and nothing else.
        /// </summary>
        public static Sprite Blank(string name) => new Sprite { name = name };
        /// <summary>
        /// The sample count is seconds times 44,100, truncated: 60 s gives 2,646,000 mono samples,
        /// 0.5 s gives 22,050. The clip is created non-streamed.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        /// <summary>
        /// Builds a state per tuple, adding a fresh DisableOnFinish to states that ask for it. It
        /// also builds a parallel animationClips array with the same names and lengths in the same
        /// order.
        /// </summary>
        static RuntimeAnimatorController Controller(string name, params (string state, float length, bool disableOnFinish)[] states)
        {
            var controller = new RuntimeAnimatorController { name = name };
            foreach (var (state, length, disable) in states)
            {
                var s = new RuntimeAnimatorController.State { name = state, length = length };
                if (disable) s.behaviours.Add(ScriptableObject.CreateInstance<DisableOnFinish>());
                controller.states.Add(s);
            }
            controller.animationClips = states.Select(s => new AnimationClip { name = s.state, length = s.length }).ToArray();
            return controller;
        }

        CharacterDataSkin Skin(string name, string fullname)
        {
            var skin = Asset<CharacterDataSkin>(name);
            skin.fullname = fullname;
            skin.description = "The " + fullname + " look.";
            // Every skin gets this same dialogue colour.
            skin.dialogueColor = new Color(0.9f, 0.8f, 1f);
            skin.chibi = Blank(name + "_chibi");
            skin.highlight1 = Blank(name + "_highlight1");
            skin.highlight2 = Blank(name + "_highlight2");
            skin.head1 = Blank(name + "_head1");
            skin.head2 = Blank(name + "_head2");
            skin.animatorController = Controller(name + "_avatar", ("Idle1", 1f, false), ("Idle2", 1f, false), ("Walk1", 0.5f, false), ("Walk2", 0.5f, false));
            // The portrait gets one child per Mood, each with its own SpriteRenderer. The renderer
            // for normal becomes the base renderer.
            var portrait = Engine.Prefab(name + "_portrait");
            skin.portrait = portrait.AddComponent<PortraitInstance>();
            foreach (PortraitInstance.Mood mood in Enum.GetValues(typeof(PortraitInstance.Mood)))
            {
                var renderer = Scenes.Child(portrait.transform, mood.ToString()).AddComponent<SpriteRenderer>();
                renderer.sprite = Blank(name + "_" + mood);
                if (mood == PortraitInstance.Mood.normal) skin.portrait.baseSpriteRenderer = renderer;
            }
            // Two mods, at indices 0 and 1.
            skin.portrait.baseMods = new List<Sprite> { Blank(name + "_mod0"), Blank(name + "_mod1") };
            return skin;
        }

        /// <summary>
        /// skins[0] becomes the default skin, so calling this with no skins throws.
        /// </summary>
        CharacterData Character(string name, string characterName, bool locked, params CharacterDataSkin[] skins)
        {
            var character = Asset<CharacterData>(name);
            character.characterName = characterName;
            character.defaultLocked = locked;
            character.defaultSkin = skins[0];
            character.skins = skins.ToList();
            character.description = "About " + characterName + ".";
            character.descriptionCredit = "Art: placeholder";
            return character;
        }

        /// <summary>
        /// Builds the room asset and its prefab, wires the furniture onto nodes, and adds the room
        /// to rooms.
        /// </summary>
        RoomData Room(string name, CharacterData character, (float x, float y)[] nodes, params (int node, string code, string fullname, int tiers)[] items)
        {
            var room = Asset<RoomData>(name);
            room.character = character;
            var prefab = Engine.Prefab(name);
            var instance = prefab.AddComponent<RoomInstance>();
            instance.data = room;
            for (int i = 0; i < nodes.Length; i++)
                instance.nodes.Add(new RoomInstance.Node { position = new Vector2(nodes[i].x, nodes[i].y), neighborIndices = { (i + 1) % nodes.Length } });
            instance.startingNodeIndex = 0;
            foreach (var item in items)
            {
                var furniture = Furniture(item.code, item.fullname, item.tiers, character);
                // item.node must be a valid index into nodes; the rooms here use 1 and up, leaving
                // node 0 as the starting node.
                var node = instance.nodes[item.node];
                var go = Scenes.Child(prefab.transform, item.code);
                // Places the furniture object at its node's position.
                go.transform.localPosition = node.position;
                node.furnitureInstance = go.AddComponent<FurnitureInstance>();
                node.furnitureInstance.data = furniture;
                node.furnitureInstance.tiers = new List<Animator>();
                // Creates one Animator per tier, so the count of view tiers matches the tiers
                // Furniture gives the data.
                for (int t = 0; t < item.tiers; t++)
                {
                    var animator = Scenes.Child(go.transform, "tier" + t).AddComponent<Animator>();
                    animator.runtimeAnimatorController = Controller(item.code + "_tier" + t, ("Clear", 1f, false), ("Interact0", 2f, false), ("Interact1", 2f, false));
                    node.furnitureInstance.tiers.Add(animator);
                }
            }
            room.instance = instance;
            // All room dialogues are spoken by the character's default skin.
            room.introDialogue = Talk(name + "_intro", character.defaultSkin, "Hello, [[MC]]. Welcome to my room.");
            room.confessionDialogue = Talk(name + "_confession", character.defaultSkin, "I... I really like you, [[MC]].");
            room.banterDialogues = new List<DialogueData> { Talk(name + "_banter0", character.defaultSkin, "Nice weather today."), Talk(name + "_banter1", character.defaultSkin, "Did you sleep well?") };
            rooms.Add(room);
            return room;
        }

        /// <summary>
        /// Tier t gets exp and upgrade cost 10·(t+1), so three tiers give 10, 20 and 30. The first
        /// tier's line says "old" and later tiers say "better".
        /// </summary>
        FurnitureData Furniture(string name, string fullname, int tiers, CharacterData character)
        {
            var furniture = Asset<FurnitureData>(name);
            furniture.fullname = fullname;
            furniture.tiers = new List<FurnitureData.Tier>();
            for (int t = 0; t < tiers; t++)
                furniture.tiers.Add(new FurnitureData.Tier
                {
                    exp = 10 * (t + 1),
                    upgradeCost = 10 * (t + 1),
                    description = $"{fullname}, level {t + 1}.",
                    dialogue = Talk($"{name}_log{t}", character.defaultSkin, $"The {fullname.ToLower()} looks {(t == 0 ? "old" : "better")}."),
                });
            furnitures.Add(furniture);
            return furniture;
        }

        CollectibleData Collectible(string name, CharacterData character, bool unlockCharacter, int rarity)
        {
            var collectible = Asset<CollectibleData>(name);
            collectible.targetCharacter = character;
            collectible.unlockCharacter = unlockCharacter;
            collectible.unlockIllustration = Blank(name + "_illustration");
            collectible.rarity = rarity;
            return collectible;
        }

        /// <summary>A dialogue of one speaker's skin and one line.</summary>
        public static DialogueData Talk(string name, CharacterDataSkin speaker, string line)
            => Dialogue(name, ("skin", speaker, 0), ("line", line, 0));

        /// <summary>A dialogue from (type, value, indent) steps, each one entry of the instruction list.</summary>
        public static DialogueData Dialogue(string name, params (string type, object value, int indent)[] steps)
        {
            var dialogue = Asset<DialogueData>(name);
            dialogue.instruction = new DialogueData.Instruction();
            // Gives every generic-typed field of the instruction a fresh empty instance, so the
            // lists used below exist before any step is added.
            foreach (var field in typeof(DialogueData.Instruction).GetFields().Where(f => f.FieldType.IsGenericType))
                field.SetValue(dialogue.instruction, Activator.CreateInstance(field.FieldType));
            foreach (var (type, value, indent) in steps)
            {
                // The step's type must name an instruction field exactly. A name with no matching
                // field makes GetField return null and the call throw, and a value of the wrong
                // type makes the list's Add throw.
                var list = (IList)typeof(DialogueData.Instruction).GetField(type).GetValue(dialogue.instruction);
                list.Add(value);
                // The index is the value's position in its own list, so repeated types count up
                // separately. Talk, for example, yields entries (skin, 0, 0) and (line, 0, 0).
                dialogue.instruction.instructions.Add(new InstructionSet.Entry { type = type, index = list.Count - 1, indent = indent });
            }
            return dialogue;
        }

        /// <summary>The main room's intro: between it and the others, every instruction UIDialogue plays.</summary>
        DialogueData Showcase()
        {
            // Built first so the subDialogue step below can refer to it.
            var aside = Talk("dlg_aside", anna.defaultSkin, "(Someone is moving in next door.)");
            // The indent-1 lines follow the indent-0 ifMCSkin, ifMCName, getChoices and ifChoice
            // steps. The clear commands at the end undo the background, foreground, portrait, line
            // and name set earlier.
            return Dialogue("dlg_mainroom_intro",
                ("background", Blank("bg_room"), 0),
                ("soundBg", Clip("amb_rain", 30), 0),
                ("setName", "[[MC]]", 0),
                ("skinMC", true, 0),
                ("mood", PortraitInstance.Mood.happy, 0),
                ("skinMod", 1, 0),
                ("dialogueColor", "#FFE0A0", 0),
                ("soundVoice", Clip("voice_hello", 1), 0),
                ("line", "Home at last. I'm [[MC]].", 0),
                ("ifMCSkin", mc.skins[1], 0),
                ("line", "This outfit feels right.", 1),
                ("ifMCName", "Alex", 0),
                ("line", "Alex, you have work to do.", 1),
                ("getChoices", "Tidy up now?", 0),
                ("line", "Yes", 1),
                ("line", "Later", 1),
                ("ifChoice", 0, 0),
                ("line", "Let's start with the desk.", 1),
                ("ifChoice", 1, 0),
                ("line", "Well, the desk won't tidy itself.", 1),
                ("command", DialogueData.Command.CLEAR_CHOICE, 0),
                ("foreground", Blank("fg_door"), 0),
                ("soundClip", Clip("sfx_knock", 1), 0),
                ("portraitCharacter", anna, 0),
                ("portrait", anna.defaultSkin.portrait, 0),
                ("mood", PortraitInstance.Mood.blush, 0),
                ("subDialogue", aside, 0),
                ("command", DialogueData.Command.CLEAR_FOREGROUND, 0),
                ("command", DialogueData.Command.CLEAR_BACKGROUND, 0),
                ("command", DialogueData.Command.CLEAR_PORTRAIT, 0),
                ("command", DialogueData.Command.CLEAR_LINE, 0),
                ("command", DialogueData.Command.CLEAR_NAME, 0));
        }
    }
}
