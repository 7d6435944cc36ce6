/*
 * Shows one skin entry's name and colors it for two separate states: the marker shows the saved
 * selection, while the background and text colors show the skin being previewed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRoomChangeSkinButton : InstantiableBehaviour<CharacterDataSkin>
{
    public Image    imageBackground;
    public Text     textName;
    public GameObject markerSelecting;
    public Button   button;

    // appearances
    public Color colorBgSelected;
    public Color colorBgUnselected;
    public Color colorTextSelected;
    public Color colorTextUnselected;

    public override void OnInstantiated()
    {
        // set name
        CharacterDataSkin data = InstanceData;
        textName.text = data.fullname;
    }

    public void Resetup(CharacterDataSkin previewSkin, CharacterDataSkin selectedSkin)
    {
        CharacterDataSkin data = InstanceData;

        // Both flags can be true for the same skin, in which case the entry is marked and
        // highlighted at once.
        bool isPreview = data == previewSkin;
        bool isSelected = data == selectedSkin;

        // setup markers to easily know which skin player is preview and which skin player is selected
        markerSelecting    .SetActive(isSelected);

        imageBackground.color = isPreview ? colorBgSelected : colorBgUnselected;
        textName       .color = isPreview ? colorTextSelected : colorTextUnselected;
    }
}
