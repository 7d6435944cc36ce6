/*
 * Shows one character's gallery. Setup picks the collectibles that target the character and do not
 * unlock a character, builds a UIGalleryEntry for each from baseGalleryEntry, and listens to each
 * entry's onView. Viewing an entry fills the showcase image and stars and plays Show;
 * CloseShowcase and Hide only play Hide animations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGallery : MonoBehaviour
{
    public Animator anim = null;
    public Animator animShowcase = null;
    bool autoHide = true;

    [Header("Preview")]
    public Text previewName;
    public UIGalleryEntry baseGalleryEntry = null;

    public Image imageShowcase = null;
    public List<GameObject> showcaseStars;

    void Start()
    {
        if (autoHide)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show(CharacterData data)
    {
        autoHide = false;
        // The showcase starts hidden each time the gallery opens.
        animShowcase.gameObject.SetActive(false);
        gameObject.SetActive(true);
        anim.gameObject.SetActive(true);
        anim.Play("Show");
        Setup(data);
    }

    void Setup(CharacterData data)
    {
        previewName.text = data.characterName + "'s gallery";

        var collectiblesForThisCharacter = new List<CollectibleData>();
        foreach (CollectibleData collectible in Model.Data.collectibles)
        {
            bool isTarget = collectible.targetCharacter == data;
            // Only illustrations are listed, meaning collectibles whose unlockCharacter is false.
            bool isIllustration = !collectible.unlockCharacter;

            if (isTarget && isIllustration)
            {
                collectiblesForThisCharacter.Add(collectible);
            }
        }

        var instances = baseGalleryEntry.ReInstantiate(collectiblesForThisCharacter);
        foreach (UIGalleryEntry entry in instances)
        {
            entry.onView += ShowCollectibleEntry;
        }
    }

    void ShowCollectibleEntry(CollectibleData data)
    {
        imageShowcase.sprite = data.unlockIllustration;
        for (int i = 0; i < showcaseStars.Count; i++)
        {
            showcaseStars[i].SetActive(i < data.rarity);
        }

        animShowcase.gameObject.SetActive(true);
        animShowcase.Play("Show");
    }

    public void CloseShowcase()
    {
        animShowcase.Play("Hide");
    }

    public void Hide()
    {
        anim.Play("Hide");
    }
}
