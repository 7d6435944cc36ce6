/*
 * Popup for a gacha result that unlocks a character. Show activates it, plays confetti and the
 * Show animation, and fills in the character's name and default-skin sprites. Hide stops the
 * confetti and plays Hide without deactivating the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGachaResultCharacter : MonoBehaviour
{
    public Animator anim = null;
    public ParticleSystem confetti;

    bool autoHide = true;

    [Header("Preview")]
    public Text previewName;
    public Image previewHead, preview1, preview2;

    /// <summary>
    /// autoHide lets a Show made before Start keep the popup visible; otherwise Start hides it.
    /// </summary>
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
        var character = data.targetCharacter;
        if (character == null)
        {
            // With no target character, the earlier preview contents stay in place.
            return;
        }

        previewName.text = character.characterName;
        var characterSkin = character.defaultSkin;
        if (characterSkin != null)
        {
            previewHead.sprite = characterSkin.head1;
            preview1.sprite = characterSkin.highlight1;
            preview2.sprite = characterSkin.highlight2;
        }
    }

    public void Hide()
    {
        confetti.Stop();
        anim.Play("Hide");
    }
}
