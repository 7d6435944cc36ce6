/*
 * Volume settings panel that edits the shared volume state in Model.State. Show copies the stored
 * values into the sliders, sets the mute visuals and attaches the slider listeners once. Each
 * slider change, reset or mute toggle writes to that state and calls NotifyUpdateVolume. Hiding
 * the panel saves the state to file.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISoundSetting : MonoBehaviour
{
    public Slider sliderBGM;
    public Slider sliderSFX;
    public Slider sliderVoices;
    public GameObject groupMute;
    public GameObject groupUnmute;
    /// <summary>
    /// Keeps Show from adding the slider listeners again on later openings.
    /// </summary>
    bool setupListener = false;
    bool hideOnStart = true;
    // Start is called before the first frame update
    void Start()
    {
        if(hideOnStart){
            Hide();
            return;
        }
    }

    void SetupListener(){
        setupListener = true;
        sliderBGM.onValueChanged.AddListener(UpdateVolumeValue);
        sliderSFX.onValueChanged.AddListener(UpdateVolumeValue);
        sliderVoices.onValueChanged.AddListener(UpdateVolumeValue);
    }

    /// <summary>
    /// All three sliders are read whichever one changed, so one handler serves them all.
    /// </summary>
    void UpdateVolumeValue(float value){
        var volume = Model.State.Volume;
        volume.bgm = sliderBGM.value;
        volume.sfx = sliderSFX.value;
        volume.voices = sliderVoices.value;
        Model.State.NotifyUpdateVolume();
    }

    public void Show(){
        hideOnStart = false;
        gameObject.SetActive(true);
        var currentSettings = Model.State.Volume;
        // On the first opening the listeners are added only after these assignments, so setting
        // the sliders here does not trigger UpdateVolumeValue.
        sliderBGM.value = currentSettings.bgm;
        sliderSFX.value = currentSettings.sfx;
        sliderVoices.value = currentSettings.voices;

        sliderBGM.interactable = !currentSettings.muted;
        sliderSFX.interactable = !currentSettings.muted;
        sliderVoices.interactable = !currentSettings.muted;
        groupMute.SetActive(!currentSettings.muted);
        groupUnmute.SetActive(currentSettings.muted);

        if(!setupListener){
            SetupListener();
        }
    }

    public void Hide(){
        hideOnStart = false;
        gameObject.SetActive(false);
        Model.State.SaveToFile();
    }

    public void SetDefault(){
        var volume = Model.State.Volume;
        // The chained assignment sets both the stored state and the slider to 0.5.
        sliderBGM.value = volume.bgm = 0.5f;
        sliderSFX.value = volume.sfx = 0.5f;
        sliderVoices.value = volume.voices = 0.5f;
        Model.State.NotifyUpdateVolume();
    }

    public void ToggleMute(){
        var volume = Model.State.Volume;
        volume.muted = !volume.muted;
        groupMute.SetActive(!volume.muted);
        groupUnmute.SetActive(volume.muted);

        sliderBGM.interactable = !volume.muted;
        sliderSFX.interactable = !volume.muted;
        sliderVoices.interactable = !volume.muted;
        Model.State.NotifyUpdateVolume();
    }
}
