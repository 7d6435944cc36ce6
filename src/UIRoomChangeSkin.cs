using UnityEngine;
using UnityEngine.UI;

// This is the view for view and edit the character skin state of a room.
// 
// A certain character had multiple skins.
// All the instance of a character had a current selected skin of its character.

public class UIRoomChangeSkin : MonoBehaviour
{
    public Animator anim;
    public Image imagePreviewSkin;

    public UIRoomChangeSkinButton baseChangeSkinButton;
    
    // Current selecting this skin
    CharacterDataSkin selectedSkin; // skin current selected skin
    CharacterDataSkin currentSkin;

    CharacterData characterData;

    bool autoHide = true;

    void Start()
    {
        if(autoHide)
        {
            // Hides itself only if Show has not already run before Start.
            gameObject.SetActive(false);
        }
    }

    public void Show(CharacterData data)
    {
        // Show can run before Start, so this keeps Start from hiding a panel just opened.
        autoHide = false;

        gameObject.SetActive(true);
        anim.gameObject.SetActive(true);

        // play the show animation of the panel
        anim.Play("Show");

        // set character data
        this.characterData = data;

        // setup reference
        currentSkin = selectedSkin = Model.State.GetCharacterCurrentSkin(data);

        // setup button instances
        baseChangeSkinButton.ReInstantiate(data.skins);

        // setup button states
        foreach (UIRoomChangeSkinButton instance in baseChangeSkinButton.Instances)
        {
            CharacterDataSkin skin = instance.InstanceData;
            // Copies the skin into a local so each listener keeps its own skin, not the loop
            // variable.
            instance.button.onClick.AddListener(()=> { SkinSelected(skin); });  // button ref
            // Preview and selection both start on the saved skin.
            instance.Resetup(selectedSkin, selectedSkin); /// current state/display for the newly instantiated instance's.
        }
            
        if (selectedSkin != null)
        {
            imagePreviewSkin.overrideSprite = selectedSkin.chibi;
        }
    }

    void SkinSelected(CharacterDataSkin skin)
    {
        // currentSkin is only a preview; nothing is saved until ActionSelectCurrentSkin.
        currentSkin = skin;
        imagePreviewSkin.overrideSprite = skin.chibi;

        // refresh display for preview skin, (the one just clicked ), make it different than the other instance settings
        foreach (UIRoomChangeSkinButton instance in baseChangeSkinButton.Instances)
        {
            instance.Resetup(skin, selectedSkin);
        }
    }

    // public function //

    public void Hide()
    {
        anim.Play("Hide");
    }

    public void ActionDefault()
    {
        SkinSelected(characterData.defaultSkin);
    }

    public void ActionSelectCurrentSkin()
    {
        // With no preview since opening, currentSkin is still the saved skin.
        selectedSkin = currentSkin;
        foreach(UIRoomChangeSkinButton instance in baseChangeSkinButton.Instances)
        {
            instance.Resetup(currentSkin, selectedSkin);
        }
        // proceed to change image/avatar
        Model.State.SelectCharacterSkin(characterData, selectedSkin); // tell models
    }
}
