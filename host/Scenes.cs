// Builds what the game's scene files would hold: the Model object kept across scenes, and each
// scene's objects, registered under its path. Components and templates are made and joined by
// hand; Fill gives a behaviour's unset UI fields child objects of their own, as a scene would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Two static fields are shared across calls. content is set by Register and read by every
    /// scene builder. canvas is replaced each time a scene builds, so the builders only work inside
    /// the Scene callback.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These paths are both the keys scenes are registered under and the paths MakeModel puts
        /// into ModelScene.
        /// </summary>
        public const string Preload = "Preload", SelectMC = "SelectMC", Mainmenu = "Mainmenu", Mainroom = "Mainroom", Room = "Room", TestDialogue = "TestDialogue";
        /// <summary>
        /// Fill only creates objects for field types in this list, or for arrays and Lists of them.
        /// </summary>
        static readonly Type[] uiTypes = { typeof(Text), typeof(Image), typeof(RawImage), typeof(Button), typeof(Slider), typeof(InputField), typeof(Animator), typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(CanvasGroup), typeof(ParticleSystem) };
        static Content content;
        static Transform canvas;

        /// <summary>
        /// Parents with worldPositionStays false, so the new object keeps its local position
        /// relative to the parent.
        /// </summary>
        public static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Adds a RectTransform before the requested component.
        /// </summary>
        static T Add<T>(Transform parent, string name) where T : Component
        {
            var go = Child(parent, name);
            go.AddComponent<RectTransform>();
            return go.AddComponent<T>();
        }

        /// <summary>Gives unset UI fields (and lists of them, of listSize) children of their own.</summary>
        public static T Fill<T>(T behaviour, int listSize = 3) where T : Component
        {
            // Walks from the runtime type up to, but not including, MonoBehaviour. DeclaredOnly
            // visits each class's fields once, so private fields of base classes are reached too.
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Already-set fields are skipped, so anything wired by hand before Fill
                    // survives. This includes a list created by an initializer, even an empty one.
                    // Only public or [SerializeField] fields, not marked NonSerialized, are
                    // considered.
                    if (f.GetValue(behaviour) != null || !(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) || f.IsNotSerialized) continue;
                    var t = f.FieldType;
                    // The element type comes from an array or a List<T>; for every other field
                    // type it is null.
                    var element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                    if (uiTypes.Contains(t)) f.SetValue(behaviour, Make(behaviour.transform, f.Name, t));
                    else if (element != null && uiTypes.Contains(element))
                    {
                        // Children are named after the field plus an index, e.g. "entries0"
                        // through "entries2" for listSize 3.
                        var items = Enumerable.Range(0, listSize).Select(i => Make(behaviour.transform, f.Name + i, element)).ToArray();
                        // items is object[], so a typed array is made and copied into. A List<T>
                        // field is then built from that array through its collection constructor.
                        var array = Array.CreateInstance(element, items.Length);
                        Array.Copy(items, array, items.Length);
                        f.SetValue(behaviour, t.IsArray ? array : Activator.CreateInstance(t, array));
                    }
                }
            return behaviour;
        }

        /// <summary>
        /// A GameObject request returns the object itself, and a Transform or RectTransform request
        /// returns the added RectTransform. Every other type becomes a component. Each Button also
        /// gets a UIButtonSound of type BUTTON, which later code looks up with GetComponent.
        /// </summary>
        static object Make(Transform parent, string name, Type type)
        {
            var go = Child(parent, name);
            var rt = go.AddComponent<RectTransform>();
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return rt;
            var c = go.AddComponent(type);
            if (c is Button) go.AddComponent<UIButtonSound>().type = ModelAudio.Preset.Type.BUTTON;
            return c;
        }

        /// <summary>
        /// Reaches private fields too. A wrong field name makes GetField return null and the call
        /// throw.
        /// </summary>
        static void Set(object target, string field, object value)
            => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        /// <summary>The Model object as its scene holds it, kept across scenes.</summary>
        public static Model MakeModel(Content c)
        {
            // Must run inside Engine.Build after Content exists, since every field below is taken
            // from it.
            var go = new GameObject("Model");
            var model = go.AddComponent<Model>();
            model.state = go.AddComponent<ModelState>();
            // These ModelState fields are reached by name through reflection.
            Set(model.state, "rule", c.rule);
            Set(model.state, "mainPlayerRoom", c.mainRoom);
            Set(model.state, "mainPlayerFurniture", c.tutorialFurniture);
            Set(model.state, "mcCharacter", c.mc);
            model.data = go.AddComponent<ModelData>();
            model.data.rule = c.rule;
            model.data.rooms = c.rooms.ToList();
            model.data.furnitures = c.furnitures.ToList();
            model.data.characters = new List<CharacterData> { c.mc, c.anna, c.bea };
            model.data.collectibles = c.collectibles.ToList();
            model.data.gumroadProducts = new List<GumroadData> { c.product };
            model.scene = go.AddComponent<ModelScene>();
            // These paths match the keys Register uses.
            model.scene.sceneMainmenu = new SerializedSceneAsset { path = Mainmenu };
            model.scene.sceneSelectMC = new SerializedSceneAsset { path = SelectMC };
            model.scene.sceneMainroom = new SerializedSceneAsset { path = Mainroom };
            model.scene.sceneRoom = new SerializedSceneAsset { path = Room };
            model.session = go.AddComponent<ModelSession>();
            model.audio = go.AddComponent<ModelAudio>();
            model.audio.sourceUI = Add<AudioSourceWrapper>(go.transform, "SourceUI");
            // Two audio sources: the UI source plays as SFX, and the BGM source loops.
            model.audio.sourceUI.type = AudioSourceWrapper.Type.SFX;
            model.audio.sourceBGM = Add<AudioSourceWrapper>(go.transform, "SourceBGM");
            model.audio.sourceBGM.Source.loop = true;
            model.audio.presets = c.presets;
            model.audio.clipBGM = c.bgm;
            return model;
        }

        public static void Register(Content c)
        {
            // Must come before any scene loads, because the builders read content when they run.
            content = c;
            Scene(Preload, () => Add<PreloadMediator>(canvas, "PreloadMediator"));
            Scene(SelectMC, BuildSelectMC);
            Scene(Mainmenu, BuildMainmenu);
            Scene(Mainroom, () => BuildRoom(true));
            Scene(Room, () => BuildRoom(false));
            Scene(TestDialogue, () =>
            {
                var test = Add<global::TestDialogue>(canvas, "TestDialogue");
                test.dialogue = MakeDialogue();
                test.data = c.showcase;
                // The test scene plays the showcase with mc's second skin as the override.
                test.overrideMCSkin = c.mc.skins[1];
            });
        }

        // Every scene: a camera fitted by UICameraScaler, a canvas whose Enabler turns its
        // background on, and a UITransition.
        static void Scene(string path, Action build) => Engine.RegisterScene(path, () =>
        {
            // Each load builds the shared frame first and then calls build, so canvas already
            // points at this scene's canvas.
            Console.WriteLine("[scene] " + path);
            var camera = new GameObject("Main Camera").AddComponent<UICameraScaler>();
            camera.targetCamera = camera.GetComponent<Camera>();
            camera.targetCamera.orthographic = true;
            // The reference size is 1080×1920, portrait.
            camera.screenReferenceSize = new Vector2Int(1080, 1920);
            canvas = new GameObject("Canvas").AddComponent<RectTransform>();
            var background = Child(canvas, "Background");
            // The Background starts inactive and is listed as the Enabler's target.
            background.SetActive(false);
            canvas.gameObject.AddComponent<Enabler>().targets = new[] { background };
            var transition = Add<UITransition>(canvas, "UITransition");
            transition.anim = transition.gameObject.AddComponent<Animator>();
            transition.anim.runtimeAnimatorController = content.transitionController;
            build();
        });

        /// <summary>
        /// Assigns the Animator to the panel's field named "anim" before Fill, so Fill keeps it; a
        /// panel type without that field makes Set throw.
        /// </summary>
        static T Panel<T>(string name, int listSize = 3) where T : MonoBehaviour
        {
            var panel = Add<T>(canvas, name);
            var anim = panel.gameObject.AddComponent<Animator>();
            anim.runtimeAnimatorController = content.panelController;
            Set(panel, "anim", anim);
            return Fill(panel, listSize);
        }

        /// <summary>
        /// The Animator and SpriteRenderer sit on the avatar object itself, and the sweat emote is
        /// a child Animator.
        /// </summary>
        static AvatarPlayer MakeAvatar(Transform parent)
        {
            var avatar = Add<AvatarPlayer>(parent, "Avatar");
            avatar.gameObject.AddComponent<Animator>();
            avatar.gameObject.AddComponent<SpriteRenderer>();
            avatar.emote = avatar.gameObject.AddComponent<AvatarEmote>();
            avatar.emote.emote_sweat = Add<Animator>(avatar.transform, "Sweat");
            return avatar;
        }

        static void BuildSelectMC()
        {
            var select = Fill(Add<UISelectSkin>(canvas, "UISelectSkin"));
            // baseEntry's type is not in uiTypes, so Fill leaves it null and it is wired here.
            select.baseEntry = Add<UISelectSkinEntry>(select.transform, "SkinEntry");
            select.baseEntry.avatar = MakeAvatar(select.baseEntry.transform);
            Add<SelectMCMediator>(canvas, "SelectMCMediator").uiSelectMC = select;
        }

        static void BuildMainmenu()
        {
            var mediator = Add<MainmenuMediator>(canvas, "MainmenuMediator");
            var menu = mediator.uiMainmenu = Add<UIMainmenu>(canvas, "UIMainmenu");
            menu.scrollScreen = Add<UnityEngine.UI.Extensions.HorizontalScrollSnap>(menu.transform, "scrollScreen");
            menu.pageNames = new List<string> { "Tenants", "My room", "Gacha", "Home" };
            menu.gachaButton = Fill(Add<UIMainmenuGachaButton>(menu.transform, "GachaButton"));
            menu.uiRoomEntry = Fill(Add<UIRoomEntry>(menu.transform, "RoomEntry"));
            // btnEnter is created by Fill as a Button, so it carries the UIButtonSound that Make
            // adds.
            menu.uiRoomEntry.btnEnter.GetComponent<UIButtonSound>().nonInteractableType = ModelAudio.Preset.Type.CANCEL;
            // Runs after the hand-set fields, which it therefore leaves alone.
            Fill(menu);
            var intro = Fill(Add<UIMainmenuIntro>(canvas, "UIMainmenuIntro"));
            intro.mainmenuMediator = mediator;
            intro.groupMainmenu = menu.gameObject;
            mediator.uiSoundSetting = Fill(Add<UISoundSetting>(canvas, "UISoundSetting"));
            mediator.uiGumroadRedeem = Fill(Add<UIGumroadRedeem>(canvas, "UIGumroadRedeem"));
            mediator.uiGachaResultCharacter = Panel<UIGachaResultCharacter>("UIGachaResultCharacter");
            mediator.uiGachaResultIllustration = Panel<UIGachaResultIllustration>("UIGachaResultIllustration", 5);
        }

        static UIDialogue MakeDialogue()
        {
            var dialogue = Add<UIDialogue>(canvas, "UIDialogue");
            dialogue.animator = dialogue.gameObject.AddComponent<Animator>();
            dialogue.animator.runtimeAnimatorController = content.dialogueController;
            dialogue.neutralTextBackgroundColor = Color.white;
            var choice = dialogue.dialogueChoice = Add<UIDialogueChoice>(dialogue.transform, "UIDialogueChoice");
            choice.uiDialogue = dialogue;
            // Creates three filled choice entries before Fill(choice), so its entries list stays
            // as built.
            choice.entries = Enumerable.Range(0, 3).Select(i => Fill(Add<UIDialogueChoiceEntry>(choice.transform, "Choice" + i))).ToList();
            Fill(choice);
            dialogue.audioSourceBG = Add<AudioSourceWrapper>(dialogue.transform, "SoundBg");
            return Fill(dialogue);
        }

        /// <summary>
        /// Builds the parts both room scenes share. tutorial then picks MainroomMediator with
        /// UIMainroomTutorial, or GameplayMediator.
        /// </summary>
        static void BuildRoom(bool tutorial)
        {
            var dialogue = MakeDialogue();
            var runner = Add<RoomRunner>(canvas, "RoomRunner");
            runner.settings = new RoomRunner.Settings();
            runner.uiDialogue = dialogue;
            runner.avatarPlayer = MakeAvatar(runner.transform);

            var room = Add<UIRoom>(canvas, "UIRoom");
            room.groupFurnitureMarkers = Child(room.transform, "groupFurnitureMarkers");
            room.uiRoomResources = Fill(Add<UIRoomResources>(room.transform, "UIRoomResources"));
            room.uiRoomResources.isTutorial = tutorial;
            // The marker template is parented under groupFurnitureMarkers.
            var marker = room.baseFurnitureMarker = Fill(Add<UIRoomFurnitureMarker>(room.groupFurnitureMarkers.transform, "FurnitureMarker"));
            marker.baseLevelMarker = Fill(Add<UILevelMarker>(marker.transform, "LevelMarker"));
            // This is where btnBack, used when tutorial is set, gets created.
            Fill(room);

            var info = Add<UIRoomFurnitureInfo>(canvas, "UIRoomFurnitureInfo");
            info.isTutorial = tutorial;
            info.sampler = Add<FurnitureSampler>(info.transform, "Sampler");
            // buttonUpgrade comes from Fill, so it has the UIButtonSound set here.
            Fill(info).buttonUpgrade.GetComponent<UIButtonSound>().nonInteractableType = ModelAudio.Preset.Type.CANCEL;

            var tenant = Add<UIRoomTenant>(canvas, "UIRoomTenant");
            tenant.baseRoomTenantFurniture = Fill(Add<UIRoomTenantFurniture>(tenant.transform, "FurnitureRow"));
            Fill(tenant);

            var gallery = Panel<UIGallery>("UIGallery", 5);
            // Assigned after Panel has already filled the gallery, so this Animator, using the
            // panel controller, is the one kept. The second Fill only touches fields still null.
            gallery.animShowcase = Add<Animator>(gallery.transform, "Showcase");
            gallery.animShowcase.runtimeAnimatorController = content.panelController;
            gallery.baseGalleryEntry = Fill(Add<UIGalleryEntry>(gallery.transform, "GalleryEntry"), 5);
            Fill(gallery, 5);

            var skins = Panel<UIRoomChangeSkin>("UIRoomChangeSkin");
            skins.baseChangeSkinButton = Fill(Add<UIRoomChangeSkinButton>(skins.transform, "SkinButton"));
            skins.baseChangeSkinButton.colorBgSelected = Color.white;
            skins.baseChangeSkinButton.colorBgUnselected = Color.black;
            var sound = Fill(Add<UISoundSetting>(canvas, "UISoundSetting"));

            // The main room hides the back button and the furniture markers.
            if (tutorial)
            {
                room.btnBack.gameObject.SetActive(false);
                room.groupFurnitureMarkers.SetActive(false);
                var m = Add<MainroomMediator>(canvas, "MainroomMediator");
                (m.uiRoom, m.uiRoomFurnitureInfo, m.uiRoomTenant, m.roomRunner, m.avatarPlayer, m.uiDialogue, m.uiSoundSetting, m.uiGallery, m.uiRoomChangeSkin, m.uiRoomResources)
                    = (room, info, tenant, runner, runner.avatarPlayer, dialogue, sound, gallery, skins, room.uiRoomResources);
                var t = Fill(Add<UIMainroomTutorial>(canvas, "UIMainroomTutorial"));
                (t.uiRoom, t.uiDialogue, t.uiFurniture) = (room, dialogue, info);
            }
            else
            {
                // Wires the same parts as the main room, except uiRoomResources.
                var m = Add<GameplayMediator>(canvas, "GameplayMediator");
                (m.uiRoom, m.uiRoomFurnitureInfo, m.uiRoomTenant, m.roomRunner, m.avatarPlayer, m.uiDialogue, m.uiSoundSetting, m.uiGallery, m.uiRoomChangeSkin)
                    = (room, info, tenant, runner, runner.avatarPlayer, dialogue, sound, gallery, skins);
            }
        }
    }
}
