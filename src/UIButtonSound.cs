/*
 * Plays a preset sound when the attached Button is clicked. When a non-interactable sound type is
 * set, it also builds an invisible child button over the original. Update shows that overlay only
 * while the real button is not interactable, so clicks on the disabled button reach the overlay
 * and play the second preset.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0649

public class UIButtonSound : MonoBehaviour
{
    public ModelAudio.Preset.Type type;
    public ModelAudio.Preset.Type nonInteractableType;
    Button button;
    [SerializeField] [HideInInspector]
    public Button overlayButton;
    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
        if(button != null){
            button.onClick.AddListener(Selected);
        }
        if(nonInteractableType != ModelAudio.Preset.Type.NONE){
            CreateOverlayButton();
        }
    }

    void CreateOverlayButton(){
        if(overlayButton != null)
            Destroy(overlayButton.gameObject);
        var go = new GameObject("DisabledOverlay");
        go.transform.SetParent(transform);
        var rt = go.AddComponent<RectTransform>();
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = GetComponent<RectTransform>().sizeDelta;
        // A clear Image still counts as a raycast target, so the invisible overlay can catch
        // clicks.
        go.AddComponent<Image>().color = Color.clear;
        var b = go.AddComponent<Button>();
        b.onClick.AddListener(SelectedDisabled);
        overlayButton = b;
    }

    // Update is called once per frame
    void Update()
    {
        if(overlayButton != null){
            overlayButton.gameObject.SetActive(!button.IsInteractable());
        }
    }

    void Selected(){
        Model.Audio.PlayPresetAudio(type);
    }

    void SelectedDisabled(){
        Model.Audio.PlayPresetAudio(nonInteractableType);
    }
}
