/*
 * Popup for a gacha result that unlocks an illustration, showing the character's gallery title,
 * the illustration and rarity stars. Start hides it unless Show already ran, and Hide only stops
 * confetti and plays Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGachaResultIllustration : MonoBehaviour
{
    public Animator anim = null;
    public ParticleSystem confetti;

    public Text textHeader;
    public Image imageIllustration;
    public List<GameObject> stars;

    bool autoHide = true;

    void Start()
    {
        if (autoHide)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show(CollectibleData data)
    {
        autoHide = false;
        gameObject.SetActive(true);

        confetti.Play();

        anim.gameObject.SetActive(true);
        anim.Play("Show");
        Setup(data);
    }

    void Setup(CollectibleData data)
    {
        textHeader.text = data.targetCharacter.characterName + "'s Gallery";
        imageIllustration.overrideSprite = data.unlockIllustration;
        // The first rarity stars are shown, so rarity 3 with 5 stars turns on stars 0 to 2.
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].gameObject.SetActive(i < data.rarity);
        }
    }

    public void Hide()
    {
        confetti.Stop();
        anim.Play("Hide");
    }
}
