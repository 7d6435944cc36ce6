/*
 * Enters tenant rooms from the main menu through Play and checks how a room behaves. This covers
 * intro and banter, the avatar walking between nodes and using furniture, and taps that trade
 * stamina for hearts and furniture exp. It also covers stamina recovery, level-ups, room
 * confession, the tenant profile, skins, gallery and node pathfinding. Saved and Furniture build
 * the starting save, and InAnnasRoom hands back a Play already past room_anna's opening dialogue,
 * which the caller must dispose.
 */
using UnityEngine.UI;

public class RoomTests
{
    /// <summary>
    /// Tutored runs before the test's own changes, so those changes can still overwrite room_mc's
    /// state.
    /// </summary>
    static Action<PlayerState> Saved(Action<PlayerState> more) => s => { Play.Tutored(s); more(s); };

    /// <summary>Enters Anna's room, already introduced, and reads its banter.</summary>
    static Play InAnnasRoom(Action<PlayerState> more)
    {
        // Marking room_anna introduced means the ReadDialogue below reads banter, not the intro;
        // more runs after it and may change the flag again.
        var play = new Play(Scenes.Mainmenu, Saved(s => { s.Room("room_anna").introduced = true; more(s); }));
        play.EnterRoom(1);
        play.ReadDialogue();
        return play;
    }

    /// <summary>
    /// The tests keep rate equal to exp over the tier's need, which they take as 10 at tier 0 and
    /// 20 at tier 1; for example, exp 5 with rate 0.5.
    /// </summary>
    static void Furniture(PlayerState s, string code, int tier, int exp, float rate)
    {
        var f = s.Furniture(code);
        (f.tier, f.exp, f.expRate, f.interacted) = (tier, exp, rate, true);
    }

    [Fact]
    public void ATenantRoomPlaysItsIntroOnceThenBanter_TheAvatarWalksAndInteracts_TapsEarnAndSpend()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        // Entry 1 is room_anna; without the introduced flag the first visit plays its one-line
        // intro and then sets the flag.
        play.EnterRoom(1);
        Assert.Equal(new[] { "Hello, Alex. Welcome to my room." }, play.ReadDialogue());
        Assert.True(Model.State.RoomState("room_anna").introduced);
        var runner = Play.Get<RoomRunner>();
        // Node positions are gathered so that the avatar can be checked to stand exactly on a node
        // when its first interaction begins.
        var nodes = runner.roomInstance.nodes.Select(n => (Vector3)n.position).ToList();
        play.WaitFor(() => runner.CurrentFurniture != null);
        Assert.Contains(runner.avatarPlayer.transform.position, nodes);
        // While the avatar uses a piece of furniture, its object is expected to be hidden.
        Assert.False(runner.avatarPlayer.gameObject.activeSelf);
        var furniture = runner.CurrentFurniture;

        // Worked: one tap gives 500 + 1 = 501 hearts and 1 exp, and spends one of the 125 stamina
        // Play saves, so the ratio is 1 - 1/125 = 0.992.
        play.Do("call UIRoom OnTap");
        Assert.Equal((501, 1), (Model.State.PlayerHeartCount, furniture.state.exp));
        Assert.Equal(1f - 1f / 125, Model.State.StaminaLeftRatio, 4);
        // Four seconds on, the tapped interaction is expected to be still on the same furniture.
        play.Wait(4f);
        Assert.Equal(furniture, runner.CurrentFurniture);
        var resources = Play.Get<UIRoomResources>();
        Assert.Equal(Model.State.StaminaLeftRatio, resources.imageEnergyFillAmount.fillAmount, 4);
        // The heart count is shown zero-padded to eight digits.
        Assert.Equal("00000501", resources.textHeartAmount.text);
        Assert.True(resources.groupRecovery.activeSelf);
        // One stamina spent puts the recovery countdown just under a minute, or at 01:00 if no
        // time has yet passed.
        Assert.Matches("^00:5[0-9]$|^01:00$", resources.textRecoverTime.text);
        Assert.False(Play.Get<UIRoomTenant>().buttonConfession.interactable);

        play.Do("call UIRoom OnExit");
        // A second visit is expected to play one banter line chosen from two, not the intro.
        play.EnterRoom(1);
        Assert.Contains(play.ReadDialogue().Single(), new[] { "Nice weather today.", "Did you sleep well?" });
    }

    [Fact]
    public void TapsNeverSpendMoreThanIsLeft_ExpStopsAtTheTiersNeed_RecoveryStartsOnceAndRefills()
    {
        // The save has 2 stamina, a recovery already due an hour ahead, and fnt_sofa at tier 0
        // with 9 exp.
        using (var play = new Play(Scenes.Mainmenu, Saved(s => { s.stamina = 2; s.recoveringTimestamp = DateTime.Now.Ticks + TimeSpan.TicksPerHour; Furniture(s, "fnt_sofa", 0, 9, 0.9f); })))
        {
            play.EnterRoom(1);
            // gainPerTap is raised to 3 after entering, so one tap wants 3 stamina while only 2
            // remain.
            play.content.rule.gainPerTap = 3;
            var sofa = Play.Get<RoomRunner>().roomInstance.FurnitureInstances.First();
            Model.State.ActiveFurniture(sofa);
            // Worked: the tap spends only the 2 left and gives 500 + 2 = 502 hearts. Exp stops at
            // 10, the tier-0 need, rather than passing it, and the rate reads 1.
            Assert.Equal((502, 0f, 10, 1f), (Model.State.PlayerHeartCount, Model.State.StaminaLeftRatio, sofa.state.exp, sofa.state.expRate));
            // With no stamina left, a second tap is expected to give nothing.
            Model.State.ActiveFurniture(sofa);
            Assert.Equal(502, Model.State.PlayerHeartCount);
            // The tutorial tap works on tutorialResourceState instead, which is expected to read
            // 20 stamina and 0 hearts afterwards.
            Model.State.ActiveFurnitureTutorial(sofa);
            Assert.Equal((20, 0), (Model.State.tutorialResourceState.stamina, Model.State.tutorialResourceState.heart));
        }
        // Full stamina and no recovery scheduled: the first tap must set a recovery time in the
        // future.
        using (var play = new Play(Scenes.Mainmenu, Saved(s => Furniture(s, "fnt_sofa", 0, 9, 0.9f))))
        {
            play.EnterRoom(1);
            play.content.rule.gainPerTap = 3;
            var sofa = Play.Get<RoomRunner>().roomInstance.FurnitureInstances.First();
            Model.State.ActiveFurniture(sofa);
            var recovery = Model.State.RecoveryTimeStamp;
            Assert.True(recovery > DateTime.Now.Ticks);
            Model.State.ActiveFurniture(sofa);
            // The second tap must keep that same timestamp, so recovery starts only once. Worked:
            // two taps of 3 give 500 + 6 = 506 hearts, while exp again stops at 10.
            Assert.Equal((506, 10, recovery), (Model.State.PlayerHeartCount, sofa.state.exp, Model.State.RecoveryTimeStamp));
        }
        // Ticks value 1 lies far in the past, so after a single frame the 10 saved stamina is
        // expected to be refilled to full.
        using (var play = new Play(Scenes.Mainmenu, Saved(s => { s.stamina = 10; s.recoveringTimestamp = 1; })))
        {
            play.Wait(0.1f);
            Assert.Equal(1f, Model.State.StaminaLeftRatio);
        }
    }

    /// <summary>
    /// True when layer 0 of the marker's animator is currently in the named state.
    /// </summary>
    static bool InState(UIRoomFurnitureMarker marker, string state) => marker.animator.GetCurrentAnimatorStateInfo(0).IsName(state);

    [Fact]
    public void MarkersAndTheInfoPanelShowEachFurniture_ALevelUpSpendsHeartsAndPlaysTheTiersDialogue()
    {
        // The sofa has full tier-0 exp, so its marker shows Levelup; the lamp at half exp shows
        // Normal with a 0.5 fill.
        using var play = InAnnasRoom(s => { s.stamina = 124; s.recoveringTimestamp = DateTime.Now.Ticks + TimeSpan.TicksPerMinute; Furniture(s, "fnt_sofa", 0, 10, 1f); Furniture(s, "fnt_lamp", 0, 5, 0.5f); });
        Assert.Equal(2, Play.Count<UIRoomFurnitureMarker>());
        var (sofa, lamp) = (Play.Get<UIRoomFurnitureMarker>(0), Play.Get<UIRoomFurnitureMarker>(1));
        Assert.Equal(("Sofa", "Lamp", 0.5f), (sofa.textName.text, lamp.textName.text, lamp.fillExp.fillAmount));
        Assert.True(InState(sofa, "Levelup") && InState(lamp, "Normal"));

        play.Do("call UIRoomFurnitureMarker#1 OnSelected");
        var info = Play.Get<UIRoomFurnitureInfo>();
        Assert.NotNull(info.sampler.GetComponent<RawImage>().texture);
        // Tier 0 reads as level 1, one star, and 50% from the 0.5 rate. The upgrade group stays
        // hidden since the lamp's exp is not full.
        Assert.Equal(("Lamp", "Lamp, level 1.", "50%"), (info.textName.text, info.textDescription.text, info.textExpPercent.text));
        Assert.Equal(1, info.markerStars.Count(s => s.activeSelf));
        Assert.False(info.groupUpgrade.activeSelf);
        // A level-up without full exp must leave the tier unchanged.
        Model.State.LevelupFurniture(lamp.InstanceData);
        Assert.Equal(0, lamp.InstanceData.state.tier);

        play.Do("call UIRoomFurnitureMarker#0 OnSelected");
        // The sofa's tier-0 upgrade is expected to cost 10 hearts, and the button is usable since
        // 500 hearts cover it.
        Assert.Equal(("10", true), (info.textHeartRequired.text, info.buttonUpgrade.interactable));
        play.Do("call UIRoomFurnitureInfo ConfirmUpgrade");
        // Worked: tier 0 goes to 1 and hearts to 500 - 10 = 490. The info panel closes and the
        // marker drops back to Normal.
        Assert.Equal((1, 490), (sofa.InstanceData.state.tier, Model.State.PlayerHeartCount));
        Assert.Equal(0, Play.Count<UIRoomFurnitureInfo>());
        Assert.True(InState(sofa, "Normal"));
        Assert.Equal(new[] { "The sofa looks better." }, play.ReadDialogue());
        var resources = Play.Get<UIRoomResources>();
        // Moving the recovery four minutes later takes a countdown that was under a minute to
        // 04:xx.
        resources.recoveryTimestamp += 4 * TimeSpan.TicksPerMinute;
        play.Wait(1f);
        Assert.StartsWith("04:", resources.textRecoverTime.text);
    }

    [Fact]
    public void LevelUpsNeedFullExpAndHearts_TheLastTierNeverLevels_ARoomCompletesOnceWhenAllIsAtTheLastTier()
    {
        // 15 hearts; fnt_sofa at tier 1 with full exp, fnt_lamp at tier 2, the last tier.
        using var play = InAnnasRoom(s => { s.hearts = 15; Furniture(s, "fnt_sofa", 1, 20, 1f); Furniture(s, "fnt_lamp", 2, 30, 1f); });
        var room = Play.Get<RoomRunner>().roomInstance;
        var (sofa, lamp) = (room.FurnitureInstances.First(), room.FurnitureInstances.Last());
        int ready = 0, completed = 0;
        Model.State.onRoomCompleteReady += r => ready++;
        Model.State.onRoomCompleted += r => completed++;
        // The sofa's tier-1 cost, 20 as traced below, exceeds 15 so it is refused, and the lamp
        // never levels; hearts stay 15.
        Model.State.LevelupFurniture(sofa);
        Model.State.LevelupFurniture(lamp);
        Assert.Equal((1, 2, 15), (sofa.state.tier, lamp.state.tier, Model.State.PlayerHeartCount));
        // Neither call may raise a room event while the sofa is below the last tier.
        Model.State.CheckRoomConfessionStatus(room);
        Model.State.ActivateRoomConfession(room);
        Assert.Equal((0, 0), (ready, completed));

        // Six taps add one heart each: 15 + 6 = 21.
        Model.State.ActiveFurniture(sofa);
        for (int i = 0; i < 5; i++) Model.State.ActiveFurniture(lamp);
        Assert.Equal(21, Model.State.PlayerHeartCount);
        Model.State.LevelupFurniture(sofa);
        // Worked: 21 - 20 = 1 heart left and the sofa reaches tier 2. With every piece at the last
        // tier, onRoomCompleteReady fires once and the love button appears.
        Assert.Equal((2, 1, 1), (sofa.state.tier, Model.State.PlayerHeartCount, ready));
        Assert.True(Play.Get<UIRoom>().btnLove.gameObject.activeSelf);
        play.Do("call UIRoom OnConfirmLove");
        // Confirming love completes the room once; the repeated confession and check calls must
        // not raise either event again.
        Model.State.ActivateRoomConfession(room);
        Model.State.CheckRoomConfessionStatus(room);
        Assert.Equal((1, 1), (ready, completed));
        Assert.False(Play.Get<UIRoom>().btnLove.gameObject.activeSelf);
    }

    [Fact]
    public void ARoomWithAllFurnitureAtTheLastTierConfessesAndIsMarkedInTheMenu()
    {
        using var play = InAnnasRoom(s => { Furniture(s, "fnt_sofa", 2, 0, 0f); Furniture(s, "fnt_lamp", 1, 20, 1f); });
        // The lamp has full tier-1 exp and 500 hearts cover its upgrade, so upgrading it through
        // the info panel leaves every piece at the last tier and shows the love button.
        play.Do("call UIRoomFurnitureMarker#1 OnSelected", "call UIRoomFurnitureInfo ConfirmUpgrade");
        Assert.True(Play.Get<UIRoom>().btnLove.gameObject.activeSelf);
        play.Wait(0.5f);
        // The tier dialogue and then the confession play as one run read by ReadDialogue.
        Assert.Equal(new[] { "The lamp looks better.", "I... I really like you, Alex." }, play.ReadDialogue());
        Assert.True(Model.State.RoomState("room_anna").completed);
        play.Do("call UIRoom OnExit");
        play.Wait(1.5f);
        // Back in the menu, room_anna's entry is expected to show its confessed marker.
        Assert.True(Play.Get<UIRoomEntry>(1).markerConfessed.activeSelf);
    }

    [Fact]
    public void TheTenantPanelShowsTheProfile_LogsOpenUpToTheTierReached_TheConfessionReplaysOnceCompleted()
    {
        using var play = InAnnasRoom(s => { s.Room("room_anna").completed = true; Furniture(s, "fnt_sofa", 1, 0, 0f); });
        play.Do("call UIRoom OnLog");
        var tenant = Play.Get<UIRoomTenant>();
        Assert.Equal(("skin_anna_casual_chibi", "Anna", "About Anna.\n\nThe Anna look.", "Art: placeholder"),
            (tenant.imageChibi.sprite.name, tenant.textName.text, tenant.textDescription.text, tenant.textCredit.text));
        // One row per furniture with one button per tier. The sofa at tier 1 opens the first two;
        // the lamp, not set in the save, opens none.
        var rows = Enumerable.Range(0, 2).Select(i => Play.Get<UIRoomTenantFurniture>(i).buttons.Select(b => b.interactable).ToArray()).ToArray();
        Assert.Equal(new[] { true, true, false }, rows[0]);
        Assert.Equal(new[] { false, false, false }, rows[1]);
        // Replaying the tier-1 log hides the tenant panel while the dialogue runs; the panel is
        // expected back once the dialogue closes.
        play.Do("call UIRoomTenantFurniture#0 OnPlayFurnitureLog 1");
        play.Wait(0.5f);
        Assert.Equal(0, Play.Count<UIRoomTenant>());
        Assert.Equal(new[] { "The sofa looks better." }, play.ReadDialogue());
        Assert.Equal(1, Play.Count<UIRoomTenant>());
        // Replaying the confession is allowed because the saved room is completed.
        Assert.True(tenant.buttonConfession.interactable);
        play.Do("call UIRoomTenant PlayConfessionDialogue");
        play.Wait(0.5f);
        Assert.Equal(new[] { "I... I really like you, Alex." }, play.ReadDialogue());
    }

    [Fact]
    public void ASkinIsPreviewedApartFromTheSavedChoice_SelectingSavesItAndChangesAvatarAndProfile()
    {
        using var play = InAnnasRoom(s => { });
        play.Do("call UIRoom OnLog", "call UIRoomTenant ActionChangeSkin");
        var panel = Play.Get<UIRoomChangeSkin>();
        Assert.Equal(2, Play.Count<UIRoomChangeSkinButton>());
        Assert.True(Play.Get<UIRoomChangeSkinButton>(0).markerSelecting.activeSelf);
        play.Do("call UIRoomChangeSkin ActionSelectCurrentSkin");
        Assert.Equal("skin_anna_casual", Model.State.CharacterState("chr_anna").skin);
        // Clicking the second skin only previews it; the saved skin stays unchanged until
        // ActionSelectCurrentSkin is called.
        play.Do("call UIRoomChangeSkinButton#1 button.onClick.Invoke");
        Assert.Equal("skin_anna_formal_chibi", panel.imagePreviewSkin.overrideSprite.name);
        Assert.Equal("skin_anna_casual", Model.State.CharacterState("chr_anna").skin);
        play.Do("call UIRoomChangeSkin ActionSelectCurrentSkin");
        // Reading save.sav back checks that the choice reached the file, not only the live state.
        Assert.Equal("skin_anna_formal", FileSerializer.DeserializeFromFile<PlayerState>("save.sav").characterStates.First(c => c.code == "chr_anna").skin);
        Assert.Equal("skin_anna_formal", Play.Get<RoomRunner>().avatarPlayer.skin.name);
        Assert.Equal("skin_anna_formal_chibi", Play.Get<UIRoomTenant>().imageChibi.sprite.name);
        Assert.True(Play.Get<UIRoomChangeSkinButton>(1).markerSelecting.activeSelf);
        play.Do("call UIRoomChangeSkin Hide");
        play.Wait(0.5f);
        Assert.Equal(0, Play.Count<UIRoomChangeSkin>());
    }

    [Fact]
    public void TheGalleryListsTheCharactersIllustrations_LockedOnesHiddenAndNotViewable()
    {
        // Only col_anna_cafe is unlocked. The beach entry is expected to hide its thumbnail,
        // refuse clicks, and leave the showcase hidden when ActionView is called on it.
        using var play = InAnnasRoom(s => s.unlockedCollectible.Add("col_anna_cafe"));
        play.Do("call UIRoom OnLog", "call UIRoomTenant ActionOpenGallery");
        var gallery = Play.Get<UIGallery>();
        Assert.Equal("Anna's gallery", gallery.previewName.text);
        var (beach, cafe) = (Play.Get<UIGalleryEntry>(0), Play.Get<UIGalleryEntry>(1));
        Assert.Equal((false, false), (beach.imageThumbnail.gameObject.activeSelf, beach.button.interactable));
        Assert.Equal((true, "col_anna_cafe_illustration"), (cafe.button.interactable, cafe.imageThumbnail.overrideSprite.name));
        play.Do("call UIGalleryEntry#0 ActionView");
        Assert.False(gallery.animShowcase.gameObject.activeSelf);
        play.Do("call UIGalleryEntry#1 ActionView");
        Assert.True(gallery.animShowcase.gameObject.activeSelf);
        // The cafe illustration is expected to show 4 active stars.
        Assert.Equal(("col_anna_cafe_illustration", 4), (gallery.imageShowcase.sprite.name, gallery.showcaseStars.Count(s => s.activeSelf)));
        play.Do("call UIGallery CloseShowcase");
        play.Wait(0.5f);
        Assert.False(gallery.animShowcase.gameObject.activeSelf);
        play.Do("call UIGallery Hide");
        play.Wait(0.5f);
        Assert.Equal(0, Play.Count<UIGallery>());
    }

    [Fact]
    public void PathsWalkTheNodeGraph_NullForTheSameOrAnUnreachableNode()
    {
        // col_bea is unlocked so that entry 2 can be entered.
        using var play = new Play(Scenes.Mainmenu, Saved(s => { s.Room("room_bea").introduced = true; s.unlockedCollectible.Add("col_bea"); }));
        play.EnterRoom(2);
        var room = Play.Get<RoomRunner>().roomInstance;
        var n = room.nodes;
        // A path excludes the start and ends at the target; from node 0 to node 2 it is expected
        // to pass through node 1 or node 3.
        var path = room.CalculatePath(n[0], n[2]);
        Assert.Equal(2, path.Count);
        Assert.Contains(path[0], new[] { n[1], n[3] });
        Assert.Equal(n[2], path[1]);
        // The same start and end gives null, not an empty list.
        Assert.Null(room.CalculatePath(n[1], n[1]));
        // n is the same list, so n[4] is the added node. With no links after DeserializeNodes it
        // is unreachable, giving null, while the one-step path from 0 to 3 is still found.
        room.nodes.Add(new RoomInstance.Node { position = new Vector2(5, 5) });
        room.DeserializeNodes();
        Assert.Null(room.CalculatePath(n[0], n[4]));
        Assert.Equal(new[] { n[3] }, room.CalculatePath(n[0], n[3]));
    }

    [Fact]
    public void AConfirmedInteractionLastsLonger_ASecondBoostRestartsTheBoost()
    {
        using var play = InAnnasRoom(s => { });
        var runner = Play.Get<RoomRunner>();
        // Interaction waits up to 60 simulated seconds for the avatar to start on furniture,
        // optionally taps, and then times how long CurrentFurniture stays set.
        runner.settings.speed = 0.1f;
        float Interaction(bool tap)
        {
            play.WaitFor(() => runner.CurrentFurniture != null, 60f);
            if (tap) play.Do("call UIRoom OnTap");
            var start = Time.time;
            play.WaitFor(() => runner.CurrentFurniture == null);
            return Time.time - start;
        }
        // An untapped interaction is expected to last about 3 s and a tapped one about 20 s, each
        // with 0.1 s slack.
        Assert.InRange(Interaction(false), 2.9f, 3.1f);
        Assert.InRange(Interaction(true), 19.9f, 20.1f);

        play.Wait(0.5f);
        var emote = runner.avatarPlayer.emote;
        // Worked: a tap at t starts the sweat, and a second at t+2 restarts it. It is still on at
        // t+4.5, 2.5 s after the restart, and off by t+6.5.
        play.Do("call UIRoom OnTap");
        Assert.True(emote.Sweat);
        play.Wait(2f);
        play.Do("call UIRoom OnTap");
        play.Wait(2.5f);
        Assert.True(emote.Sweat);
        play.Wait(2f);
        Assert.False(emote.Sweat);
    }
}
