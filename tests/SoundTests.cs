/*
 * Drives the audio model through the settings panel and UI buttons. Slider and mute changes reach
 * the BGM and UI sources at once, but the save file only picks them up when the panel hides.
 * SetDefault puts every level back to 0.5. BGM muffling fades over time without overwriting a
 * volume set afterwards, and a button's click sound depends on whether it is locked.
 */
using UnityEngine.UI;

public class SoundTests
{
    [Fact]
    public void SlidersAndMuteChangeEverySourceByItsType_DefaultResets_SavedOnClose()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.Wait(1f);
        play.Do("call UIMainmenu FunctionSettings");
        var settings = Play.Get<UISoundSetting>();
        Assert.Equal(0.5f, settings.sliderBGM.value);
        var (bgm, ui) = (Model.Audio.sourceBGM.Source, Model.Audio.sourceUI.Source);
        // Slider#0 drives the BGM source and Slider#1 the UI source, as the next assert shows.
        play.Do("set Slider#0 value 0.2", "set Slider#1 value 0.8");
        Assert.Equal((0.2f, 0.8f), (bgm.volume, ui.volume));
        play.Do("call UISoundSetting ToggleMute");
        Assert.Equal((0f, 0f, false), (bgm.volume, ui.volume, settings.sliderBGM.interactable));
        // Unmuting restores the pre-mute 0.2 and 0.8, not the defaults, and the BGM slider was
        // disabled while muted.
        play.Do("call UISoundSetting ToggleMute");
        Assert.Equal((0.2f, 0.8f), (bgm.volume, ui.volume));
        // The save still holds the old 0.5 here; Hide is what writes 0.2.
        Assert.Equal(0.5f, FileSerializer.DeserializeFromFile<PlayerState>("save.sav").volume.bgm);
        play.Do("call UISoundSetting Hide");
        Assert.Equal(0.2f, FileSerializer.DeserializeFromFile<PlayerState>("save.sav").volume.bgm);
        play.Do("call UIMainmenu FunctionSettings", "call UISoundSetting SetDefault");
        Assert.Equal((0.5f, 0.5f, 0.5f), (bgm.volume, ui.volume, settings.sliderSFX.value));
    }

    [Fact]
    public void BgmIsMuffledOverItsDuration_AVolumeSetLaterIsNotOverwritten()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.Wait(1f);
        var bgm = Model.Audio.sourceBGM;
        Model.Audio.SetBGMMuffled(true);
        play.Wait(0.45f);
        // At 0.45 s the fade is partway through, so only a range is checked. By 0.65 s it has
        // settled at 0.2.
        Assert.InRange(bgm.Volume, 0.3f, 0.5f);
        play.Wait(0.2f);
        Assert.Equal(0.2f, bgm.Volume);
        // The source's own volume reads 0.1 while Volume reads 0.2.
        Assert.Equal(0.1f, bgm.Source.volume, 4);
        Model.Audio.SetBGMMuffled(false);
        play.Wait(0.1f);
        // The level is set 0.1 s after unmuffling, while that fade may still be running. A second
        // later it must still read 0.7.
        bgm.Volume = 0.7f;
        play.Wait(1f);
        Assert.Equal(0.7f, bgm.Volume);
    }

    [Fact]
    public void AButtonPlaysItsPreset_ADisabledOneItsOwn()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.Wait(1.5f);
        play.Do("call Button#0 onClick.Invoke");
        var ui = Model.Audio.sourceUI.Source;
        Assert.Equal(("sfx_BUTTON", true), (ui.clip.name, ui.isPlaying));
        // Room entry 2 shows its locked overlay and entry 1 does not. Clicking the overlay plays
        // the cancel sound instead of the button preset.
        var locked = Play.Get<UIRoomEntry>(2).btnEnter.GetComponent<UIButtonSound>().overlayButton;
        Assert.True(locked.gameObject.activeSelf);
        Assert.False(Play.Get<UIRoomEntry>(1).btnEnter.GetComponent<UIButtonSound>().overlayButton.gameObject.activeSelf);
        locked.onClick.Invoke();
        Assert.Equal("sfx_CANCEL", ui.clip.name);
    }
}
