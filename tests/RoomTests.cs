using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class RoomTests
{
    static Action<PlayerState> Saved(Action<PlayerState> more) => s => { Play.Tutored(s); more(s); };

    static void Furniture(PlayerState s, string code, int tier, int exp, float rate)
    {
        var f = s.Furniture(code);
        (f.tier, f.exp, f.expRate, f.interacted) = (tier, exp, rate, true);
    }

    [Fact]
    public void ATenantRoomPlaysItsIntroOnceThenBanter_TheAvatarWalksAndInteracts_TapsEarnAndSpend()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.EnterRoom(1);
        Assert.Equal(new[] { "Hello, Alex. Welcome to my room." }, play.ReadDialogue());
        Assert.True(Model.State.RoomState("room_anna").introduced);
        var runner = Play.Get<RoomRunner>();
        var nodes = runner.roomInstance.nodes.Select(n => (Vector3)n.position).ToList();
        play.WaitFor(() => runner.CurrentFurniture != null);
        Assert.Contains(runner.avatarPlayer.transform.position, nodes);
        Assert.False(runner.avatarPlayer.gameObject.activeSelf);
        var furniture = runner.CurrentFurniture;

        play.Do("call UIRoom OnTap");
        Assert.Equal((501, 1), (Model.State.PlayerHeartCount, furniture.state.exp));
        Assert.Equal(1f - 1f / 125, Model.State.StaminaLeftRatio, 4);
        play.Wait(4f);
        Assert.Equal(furniture, runner.CurrentFurniture);
        var resources = Play.Get<UIRoomResources>();
        Assert.Equal(Model.State.StaminaLeftRatio, resources.imageEnergyFillAmount.fillAmount, 4);
        Assert.Equal("00000501", resources.textHeartAmount.text);
        Assert.True(resources.groupRecovery.activeSelf);
        Assert.Matches("^00:5[0-9]$|^01:00$", resources.textRecoverTime.text);
        Assert.False(Play.Get<UIRoomTenant>().buttonConfession.interactable);

        play.Do("call UIRoom OnExit");
        play.EnterRoom(1);
        Assert.Contains(play.ReadDialogue().Single(), new[] { "Nice weather today.", "Did you sleep well?" });
    }

    [Fact]
    public void TapsNeverSpendMoreThanIsLeft_ExpStopsAtTheTiersNeed_RecoveryStartsOnceAndRefills()
    {
        using (var play = new Play(Scenes.Mainmenu, Saved(s => { s.stamina = 2; s.recoveringTimestamp = DateTime.Now.Ticks + TimeSpan.TicksPerHour; Furniture(s, "fnt_sofa", 0, 9, 0.9f); })))
        {
            play.EnterRoom(1);
            play.content.rule.gainPerTap = 3;
            var sofa = Play.Get<RoomRunner>().roomInstance.FurnitureInstances.First();
            Model.State.ActiveFurniture(sofa);
            Assert.Equal((502, 0f, 10, 1f), (Model.State.PlayerHeartCount, Model.State.StaminaLeftRatio, sofa.state.exp, sofa.state.expRate));
            Model.State.ActiveFurniture(sofa);
            Assert.Equal(502, Model.State.PlayerHeartCount);
            Model.State.ActiveFurnitureTutorial(sofa);
            Assert.Equal((20, 0), (Model.State.tutorialResourceState.stamina, Model.State.tutorialResourceState.heart));
        }
        using (var play = new Play(Scenes.Mainmenu, Saved(s => Furniture(s, "fnt_sofa", 0, 9, 0.9f))))
        {
            play.EnterRoom(1);
            play.content.rule.gainPerTap = 3;
            var sofa = Play.Get<RoomRunner>().roomInstance.FurnitureInstances.First();
            Model.State.ActiveFurniture(sofa);
            var recovery = Model.State.RecoveryTimeStamp;
            Assert.True(recovery > DateTime.Now.Ticks);
            Model.State.ActiveFurniture(sofa);
            Assert.Equal((506, 10, recovery), (Model.State.PlayerHeartCount, sofa.state.exp, Model.State.RecoveryTimeStamp));
        }
        using (var play = new Play(Scenes.Mainmenu, Saved(s => { s.stamina = 10; s.recoveringTimestamp = 1; })))
        {
            play.Wait(0.1f);
            Assert.Equal(1f, Model.State.StaminaLeftRatio);
        }
    }
}
