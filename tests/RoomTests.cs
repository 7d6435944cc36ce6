using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class RoomTests
{
    [Fact]
    public void TapsDuringAnInteractionChangeStaminaHeartsAndExpAsTheRuleSays()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.Wait(0.5f);
        play.Do("call UIRoomEntry#1 FunctionEnter");
        play.Wait(2f);
        play.ReadDialogue();
        var runner = Play.Get<RoomRunner>();
        for (int i = 0; i < 200 && runner.CurrentFurniture == null; i++) play.Wait(0.1f);
        var furniture = runner.CurrentFurniture;
        Assert.NotNull(furniture);
        var rule = play.content.rule;
        play.Do("call UIRoom OnTap");
        play.ReadDialogue();
        play.Do("call UIRoom OnTap");
        Assert.Equal(500 + 2 * rule.gainPerTap, Model.State.PlayerHeartCount);
        Assert.Equal(1f - 2f * rule.gainPerTap / rule.maxStamina, Model.State.StaminaLeftRatio, 4);
        Assert.Equal(2 * rule.gainPerTap, furniture.state.exp);
        Assert.True(furniture.state.interacted);
    }
}
