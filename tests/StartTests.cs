/*
 * Covers start-up and persistence. A first run without a save writes one holding the rule's
 * starting hearts and stamina, then goes to skin selection; a tutored save goes to the main menu
 * instead. Further tests take a skin choice into the main room, and play the main-room tutorial
 * through and replay it. Others check that scene changes save progress and drop listeners of
 * closed scenes, and that a corrupt or older save still loads.
 */
using System.IO;
using UnityEngine.SceneManagement;

public class StartTests
{
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void StartWithoutSaveWritesOneAndOpensSkinSelection_WithCompletedMainRoomOpensTheMenu()
    {
        using (var play = new Play())
        {
            var saved = FileSerializer.DeserializeFromFile<PlayerState>("save.sav");
            Assert.Equal(play.content.rule.startingHearts, saved.hearts);
            Assert.Equal(play.content.rule.maxStamina, saved.stamina);
            play.Wait(1.5f);
            Assert.Equal(Scenes.SelectMC, Scene);
        }
        using (var play = new Play(saved: Play.Tutored))
        {
            play.Wait(1.5f);
            Assert.Equal(Scenes.Mainmenu, Scene);
        }
    }

    [Fact]
    public void ChoosingASkinPreviewsIt_ConfirmSavesItAndOpensTheMainRoom()
    {
        using var play = new Play(Scenes.SelectMC);
        play.Wait(0.2f);
        Assert.Equal(2, Play.Count<UISelectSkinEntry>());
        var select = Play.Get<UISelectSkin>();
        Assert.Equal("Alex", select.textName.text);
        // Selecting entry #1 switches the preview from the default Alex to Sam, with its portrait
        // and a Walk1 animation. The character state's skin stays null until confirmed.
        play.Do("call UISelectSkinEntry#1 ActionSelectEntry");
        Assert.Equal("Sam", select.textName.text);
        Assert.StartsWith("skin_mc_sam_portrait", select.currentPortraitInstance.name);
        Assert.True(Play.Get<UISelectSkinEntry>(1).avatar.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Walk1"));
        Assert.Null(Model.State.CharacterState("chr_mc").skin);
        play.Do("call UISelectSkin ActionConfirmSkinSelection");
        play.Wait(1f);
        // Confirming writes skin_mc_sam to the save, which holds a single character state.
        Assert.Equal("skin_mc_sam", FileSerializer.DeserializeFromFile<PlayerState>("save.sav").characterStates.Single().skin);
        Assert.Equal(Scenes.Mainroom, Scene);
    }

    [Fact]
    public void TheMainRoomTutorialPlaysToItsEnd_AndCanBeReplayed()
    {
        using var play = new Play(Scenes.Mainroom);
        play.Wait(1f);
        var tutorial = Play.Get<UIMainroomTutorial>();
        play.ReadDialogue();
        Assert.True(tutorial.tutorialTap.gameObject.activeSelf);
        play.Do("call UIRoom OnTap");
        play.ReadDialogue();
        // Together with the earlier tap, these six taps move 12 from tutorial stamina (20 down to
        // 8) into tutorial hearts.
        for (int i = 0; i < 5; i++) play.Do("call UIRoom OnTap");
        play.Wait(1.5f);
        var tutorialState = Model.State.tutorialResourceState;
        Assert.Equal((20 - 12, 12), (tutorialState.stamina, tutorialState.heart));
        // The tutorial keeps its own resources: the player's 500 hearts and full stamina stay
        // untouched. The label shows the tutorial's 12, padded to eight digits.
        Assert.Equal((500, 1f), (Model.State.PlayerHeartCount, Model.State.StaminaLeftRatio));
        Assert.Equal("00000012", Play.Get<UIRoomResources>().textHeartAmount.text);
        Assert.True(tutorial.tutorialUpgrade.gameObject.activeSelf);
        play.Do("call UIRoomFurnitureMarker OnSelected");
        play.Wait(0.5f);
        Assert.True(Play.Get<UIRoomFurnitureInfo>().buttonUpgrade.interactable);
        play.Do("call UIRoomFurnitureInfo ConfirmUpgrade");
        // Upgrading the desk to tier 1 takes the tutorial hearts from 12 down to 2.
        Assert.Equal(2, tutorialState.heart);
        Assert.Equal(1, Model.State.FurnitureState("fnt_desk").tier);
        Assert.Equal(new[] { "The desk looks better.", "I... I really like you, Alex." }, play.ReadDialogue());
        Assert.True(tutorial.tutorialComplete.gameObject.activeSelf);
        Assert.True(Model.State.TutorialComplete);
        var runner = Play.Get<RoomRunner>();
        Assert.True(runner.Wandering);
        var position = runner.avatarPlayer.transform.position;
        play.Wait(1f);
        Assert.NotEqual(position, runner.avatarPlayer.transform.position);
        Assert.True(Play.Get<UIRoom>().btnBack.gameObject.activeSelf);
        play.Do("call UIRoom OnExit");
        play.EnterRoom(0);
        // Re-entering room 0 after completion shows the back button, hides the furniture markers
        // and resumes wandering.
        Assert.Equal((true, false, true), (Play.Get<UIRoom>().btnBack.gameObject.activeSelf, Play.Get<UIRoom>().groupFurnitureMarkers.activeSelf, Play.Get<RoomRunner>().Wandering));

        // Replaying resets completion and the tutorial resources to 20 stamina and 0 hearts. It
        // opens one dialogue and stops wandering.
        play.Do("call MainroomMediator ReplayTutorial");
        play.Wait(2f);
        Assert.False(Model.State.TutorialComplete);
        Assert.Equal((20, 0), (Model.State.tutorialResourceState.stamina, Model.State.tutorialResourceState.heart));
        Assert.Equal(1, Play.Count<UIDialogue>());
        Assert.False(Play.Get<RoomRunner>().Wandering);
    }

    [Fact]
    public void ProgressIsSavedOnSceneChangesAndReadBack_ListenersOfClosedScenesDropped()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.Wait(0.5f);
        play.Do("call UIRoomEntry#1 FunctionEnter");
        play.Wait(2f);
        // Checking that the room registered a level-up listener gives meaning to its removal after
        // exit.
        Assert.NotNull(Model.State.onFurnitureStateLevelup);
        Model.State.SelectCharacterSkin("chr_anna", "skin_anna_formal");
        Model.State.UnlockContent(play.content.collectibles[1]);
        play.Do("call UIRoom OnExit");
        play.Wait(2f);
        Assert.Equal(Scenes.Mainmenu, Scene);
        Assert.Null(Model.State.onFurnitureStateLevelup);
        Assert.Null(Model.State.onCharacterSkinChange);
        // GetInvocationList throws on a null delegate, so collectibleUnlocked must still hold
        // listeners. Each of them must be a live Component under Unity's destroyed-object null
        // check.
        Assert.All(Model.State.collectibleUnlocked.GetInvocationList(), d => Assert.True(d.Target is Component c && c != null));

        // The restart reads the save back, so the skin and collectible set before the exit must
        // survive.
        play.Restart();
        play.Wait(1.5f);
        Assert.Equal(Scenes.Mainmenu, Scene);
        Assert.Equal("skin_anna_formal", Model.State.GetCharacterCurrentSkin("chr_anna").name);
        Assert.True(Model.State.CollectibleUnlocked(play.content.collectibles[1]));
    }

    [Fact]
    public void AnUnreadableSaveStartsAfresh_AnOlderSaveWithoutListsIsFilledIn()
    {
        using (var play = new Play(saved: s => { }))
        {
            // A save that cannot be parsed makes the restart fall back to a fresh state: 500
            // hearts and the tutorial not complete.
            File.WriteAllText(Path.Combine(play.dir, "save.sav"), "not a save");
            play.Restart();
            Assert.Equal(500, Model.State.PlayerHeartCount);
            Assert.False(Model.State.TutorialComplete);
        }
        // An older save's null lists and volume are filled with defaults, such as the 0.5 BGM
        // level, while its stored 42 hearts are kept.
        using (var play = new Play(saved: s => { s.hearts = 42; s.roomStates = null; s.unlockedCollectible = null; s.enabledProducts = null; s.volume = null; }))
        {
            Assert.Equal(42, Model.State.PlayerHeartCount);
            Assert.False(Model.State.TutorialComplete);
            Assert.Equal(0.5f, Model.State.Volume.bgm);
            play.Wait(0.1f);
            Assert.True(Model.State.CollectibleAvailable());
        }
    }
}
