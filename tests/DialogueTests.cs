/// <summary>
/// Plays dialogue scenes through Play and checks what UIDialogue shows: speaker name, partly typed
/// text, background, music and voice, portrait mood and skin, and then the full run of lines. Each
/// test starts a fresh Play, waits simulated time for the panel to open, then either inspects the
/// live UIDialogue or drives it with ReadDialogue, which confirms or picks a choice until the panel
/// closes. It also checks a choice, a skip, and an empty dialogue, each of which must report
/// completion exactly once.
/// </summary>
public class DialogueTests
{
    [Fact]
    public void TheMainRoomIntroPlaysEveryKindOfInstruction()
    {
        using var play = new Play(Scenes.Mainroom);
        // After 0.9 simulated seconds the first line is expected to be only partly typed. The next
        // two asserts require the shown text to be a proper prefix of the full line.
        play.Wait(0.9f);
        var dialogue = Play.Get<UIDialogue>();
        Assert.Equal("Alex", dialogue.textName.text);
        Assert.StartsWith(dialogue.textDialogue.text, "Home at last. I'm Alex.");
        Assert.NotEqual("Home at last. I'm Alex.", dialogue.textDialogue.text);
        Assert.Equal("bg_room", dialogue.imageBg.sprite.name);
        Assert.True(dialogue.audioSourceBG.Source.isPlaying);
        Assert.Equal(1f, dialogue.audioSourceBG.Volume);
        Assert.Contains(Engine.Live<AudioSourceWrapper>(), w => w.type == AudioSourceWrapper.Type.VOICE && w.Source.isPlaying);
        var portrait = dialogue.portraitContainer.GetComponentsInChildren<PortraitInstance>().Single();
        Assert.Equal(PortraitInstance.Mood.happy, portrait.CurrentMood);
        Assert.Equal("skin_mc_alex_mod1", portrait.baseSpriteRenderer.sprite.name);
        ColorUtility.TryParseHtmlString("#FFE0A0", out var color);
        Assert.Equal(color, dialogue.colorTextBackgrounds[0].color);
        // The music is expected to be turned down while the dialogue is open. It should be back at
        // full volume one second after the panel closes.
        Assert.True(Model.Audio.sourceBGM.Volume < 1f);

        int completed = 0;
        dialogue.onDialogueComplete += () => completed++;
        // choice 1 selects UIDialogueChoiceEntry#1 whenever a choice list is on screen; otherwise
        // ReadDialogue confirms the next line.
        var lines = play.ReadDialogue(choice: 1);
        Assert.Equal(new[] { "Home at last. I'm Alex.", "Alex, you have work to do.", "Well, the desk won't tidy itself.", "(Someone is moving in next door.)" }, lines);
        Assert.Equal(1, completed);
        Assert.False(dialogue.groupPanelName.activeSelf);
        Assert.Equal(0, dialogue.portraitContainer.childCount);
        // Once the dialogue has closed, the recorded choice is expected to be reset to -1.
        Assert.Equal(-1, dialogue.dialogueChoice.RecentChoice);
        Assert.True(Model.State.RoomState("room_mc").introduced);
        play.Wait(1f);
        Assert.Equal(1f, Model.Audio.sourceBGM.Volume);
    }

    [Fact]
    public void TheTestDialoguePlaysWithTheMainCharacterSkinOverridden()
    {
        using var play = new Play(Scenes.TestDialogue);
        play.Wait(0.9f);
        Assert.Equal("Sam", Play.Get<UIDialogue>().textName.text);
        var lines = play.ReadDialogue(choice: 0);
        Assert.Equal(new[] { "Home at last. I'm Sam.", "This outfit feels right.", "Let's start with the desk.", "(Someone is moving in next door.)" }, lines);
    }

    [Fact]
    public void BranchesFollowTheCurrentSkin_ASkipEndsTheDialogue_AnEmptyOneStillReportsItsEnd()
    {
        // The save gives chr_mc the other skin before the start, so the main room's intro is
        // expected to take the same lines as the TestDialogue scene.
        using var play = new Play(Scenes.Mainroom, s => s.Character("chr_mc").skin = "skin_mc_sam");
        play.Wait(0.5f);
        var dialogue = Play.Get<UIDialogue>(0);
        Assert.Equal(new[] { "Home at last. I'm Sam.", "This outfit feels right.", "Let's start with the desk.", "(Someone is moving in next door.)" }, play.ReadDialogue());

        int completed = 0;
        dialogue.onDialogueComplete += () => completed++;
        dialogue.PlayDialogue(play.content.showcase);
        play.Wait(1f);
        // A skip part way through is expected to close the panel and to count as one completion.
        play.Do("call UIDialogue SkipDialogue");
        play.Wait(1f);
        Assert.Equal((0, 1), (Play.Count<UIDialogue>(), completed));

        // An empty DialogueData is expected to raise onDialogueComplete at once, with no frame run
        // in between.
        dialogue.PlayDialogue(ScriptableObject.CreateInstance<DialogueData>());
        Assert.Equal(2, completed);
    }
}
