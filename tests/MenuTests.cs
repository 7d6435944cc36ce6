/*
 * Drives the main menu through Play with saves prepared beforehand. It checks the page intro,
 * news, room entries, external links, gacha draws and licence-key redeeming. Each test builds a
 * save with Tutored plus its own changes, starts in the Mainmenu scene, sends text commands, and
 * reads live UI components by index. Console output is captured because the stub
 * Application.OpenURL only prints the address it is given.
 */
using System.IO;
using UnityEngine.SceneManagement;

public class MenuTests
{
    /// <summary>
    /// Returns the Nth live UIRoomEntry. The asserts expect index 0 to be the player's own room, 1
    /// room_anna, and 2 the third, initially locked character.
    /// </summary>
    static UIRoomEntry Entry(int index) => Play.Get<UIRoomEntry>(index);

    [Fact]
    public void TheMainMenuShowsItsIntroOnceNewsAndRoomEntries_EnteringARoomAndLinks()
    {
        using var play = new Play(Scenes.Mainmenu, s => { Play.Tutored(s); s.Room("room_anna").completed = true; });
        play.Wait(0.5f);
        var menu = Play.Get<UIMainmenu>();
        Assert.Equal("Home", menu.textPageName.text);
        Assert.Equal(play.content.rule.messageNews, menu.textNews.text);
        Assert.Equal(1, Play.Count<UIMainmenuIntro>());
        play.Do("call UIMainmenuIntro EnterGame");
        // 3.5 simulated seconds is expected to let the intro close and the page switch from Home
        // to Tenants.
        play.Wait(3.5f);
        Assert.Equal(0, Play.Count<UIMainmenuIntro>());
        Assert.Equal("Tenants", menu.textPageName.text);

        Assert.Equal(3, Play.Count<UIRoomEntry>());
        Assert.Equal(("You", true, false), (Entry(0).textRoomName.text, Entry(0).tagMC.activeSelf, Entry(0).markerConfessed.activeSelf));
        Assert.Equal(("Anna", false, true), (Entry(1).textRoomName.text, Entry(1).tagMC.activeSelf, Entry(1).markerConfessed.activeSelf));
        // A locked entry shows ??? and a non-interactable enter button, so FunctionEnter on it is
        // expected to leave the active scene at Mainmenu.
        Assert.Equal(("???", false), (Entry(2).textRoomName.text, Entry(2).btnEnter.interactable));
        play.Do("call UIRoomEntry#2 FunctionEnter");
        play.Wait(1f);
        Assert.Equal(Scenes.Mainmenu, SceneManager.GetActiveScene().name);

        // Console.Out is swapped for a StringWriter around the two link commands, since the stub
        // OpenURL writes "OpenURL " plus the address. The original writer is restored before
        // asserting so later output is not lost.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        play.Do("call UIMainmenu FunctionPatreon", "call UIMainmenu FunctionTwitter");
        Console.SetOut(console);
        Assert.Contains("OpenURL " + play.content.rule.linkPatreon, output.ToString());
        Assert.Contains("OpenURL " + play.content.rule.linkTwitter, output.ToString());

        play.Do("call UIRoomEntry#1 FunctionEnter");
        play.Wait(1f);
        Assert.Equal(Scenes.Room, SceneManager.GetActiveScene().name);
        Assert.Equal(play.content.annaRoom, Model.Session.currentRoom);
        Assert.Equal("room_anna", Play.Get<RoomRunner>().roomInstance.data.name);
        // Coming back from the room must not show the menu intro again.
        play.Do("call UIRoom OnExit");
        play.Wait(1f);
        Assert.Equal(0, Play.Count<UIMainmenuIntro>());
    }

    [Fact]
    public void GachaDrawsSpendHeartsUnlockWeightedPicksShowTheirResultAndRefreshTheEntries()
    {
        // 5000 hearts at 500 per draw covers the four draws below and leaves 3000.
        using var play = new Play(Scenes.Mainmenu, s => { Play.Tutored(s); s.hearts = 5000; });
        play.Wait(0.5f);
        var button = Play.Get<UIMainmenuGachaButton>();
        Assert.Equal(("500", true), (button.textCost.text, button.groupAvailable.activeSelf));
        var order = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 4; i++)
        {
            // The drawn collectible is found as the difference between the unlocked sets before
            // and after the draw. Single fails if a draw unlocks none or more than one.
            var before = play.content.collectibles.Where(Model.State.CollectibleUnlocked).ToList();
            play.Do("call UIMainmenuGachaButton ActionSelect");
            var drawn = play.content.collectibles.Where(Model.State.CollectibleUnlocked).Except(before).Single();
            order.Add(drawn.name);
            // Worked: 5000 - 500 = 4500 after the first draw, down to 5000 - 2000 = 3000 after the
            // fourth.
            Assert.Equal(5000 - 500 * (i + 1), Model.State.PlayerHeartCount);
            if (drawn.unlockCharacter) Assert.Equal("Bea", Play.Get<UIGachaResultCharacter>().previewName.text);
            else Assert.Equal(drawn.targetCharacter.characterName + "'s Gallery", Play.Get<UIGachaResultIllustration>().textHeader.text);
            play.Do("call UIGachaResultCharacter Hide", "call UIGachaResultIllustration Hide");
            play.Wait(0.5f);
            Assert.Equal(0, Play.Count<UIGachaResultCharacter>() + Play.Count<UIGachaResultIllustration>());
        }
        // col_bea_gym is expected never to be drawn before col_bea.
        Assert.True(order.IndexOf("col_bea") < order.IndexOf("col_bea_gym"));
        Assert.Equal("Bea", Entry(2).textRoomName.text);
        Assert.True(Entry(2).btnEnter.interactable);
        // After four draws nothing is left to draw, so the button is expected to show its
        // not-available group.
        Assert.Equal((false, true), (button.groupAvailable.activeSelf, button.groupNonAvailable.activeSelf));
        // Further draws, through the button or by calling GachaCollectible directly, must charge
        // nothing: hearts stay at 3000.
        play.Do("call UIMainmenuGachaButton ActionSelect");
        Model.State.GachaCollectible();
        Assert.Equal(3000, Model.State.PlayerHeartCount);
    }

    [Fact]
    public void ADrawWithTooFewHeartsOrAnEmptyPoolCostsNothing()
    {
        // 499 is one heart short of the 500 cost, so the draw must neither charge nor unlock
        // anything.
        using (var play = new Play(Scenes.Mainmenu, s => { Play.Tutored(s); s.hearts = 499; }))
        {
            Model.State.GachaCollectible();
            Assert.Equal(499, Model.State.PlayerHeartCount);
            Assert.DoesNotContain(play.content.collectibles, Model.State.CollectibleUnlocked);
        }
        // Two collectibles start unlocked and the first data entry is then removed.
        // CollectibleAvailable still reports a pool, yet the draw is expected to cost nothing and
        // leave collectibles[3] locked.
        using (var play = new Play(Scenes.Mainmenu, s => { Play.Tutored(s); s.hearts = 5000; s.unlockedCollectible.AddRange(new[] { "col_anna_beach", "col_anna_cafe" }); }))
        {
            play.Wait(0.5f);
            Model.Data.collectibles.RemoveAt(0);
            Assert.True(Model.State.CollectibleAvailable());
            Model.State.GachaCollectible();
            Assert.Equal(5000, Model.State.PlayerHeartCount);
            Assert.False(Model.State.CollectibleUnlocked(play.content.collectibles[3]));
        }
    }

    [Fact]
    public void ARefusedLicenceKeyUnlocksNothing_AnEnabledProductUnlocksItsCharactersForGood()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.Wait(0.5f);
        // After a key is typed and confirmed and a second passes, the character is expected to
        // stay locked and entry 2 to stay masked.
        play.Do("call UIMainmenu FunctionRedeem", "set InputField text SOME-KEY-1234", "call UIGumroadRedeem Confirm", "call ModelState EnableGumroadProduct PRODUCT_PERMALINK_PLACEHOLDER");
        play.Wait(1f);
        Assert.False(Model.State.CharacterUnlocked(play.content.bea));
        Assert.Equal("???", Entry(2).textRoomName.text);

        Model.State.EnableGumroadProduct("PRODUCT_PERMALINK_PLACEHOLDER");
        Assert.True(Model.State.CharacterUnlocked(play.content.bea));
        // Restart begins a new session on the same save folder. The unlock must have been written
        // to the save and show as a named entry 2.
        play.Restart(Scenes.Mainmenu);
        play.Wait(0.5f);
        Assert.True(Model.State.CharacterUnlocked(play.content.bea));
        Assert.Equal("Bea", Entry(2).textRoomName.text);
    }
}
