/*
 * One gallery thumbnail built from its CollectibleData. When instantiated, it shows the
 * illustration only if the state marks it unlocked, always shows the rarity stars, and disables
 * the button while locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryEntry : InstantiableBehaviour<CollectibleData>
{
    public Button button;
    public Image imageThumbnail = null;
    public List<GameObject> stars;

    public Action<CollectibleData> onView;

    bool unlocked;

    public override void OnInstantiated()
    {
        var data = InstanceData;
        var unlocked = Model.State.CollectibleUnlocked(data);

        imageThumbnail.gameObject.SetActive(unlocked);
        if (unlocked)
        {
            imageThumbnail.overrideSprite = data.unlockIllustration;
        }

        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].SetActive(i < data.rarity);
        }

        this.unlocked = unlocked;
        button.interactable = unlocked;
    }

    public void ActionView()
    {
        // Locked entries raise no onView, even if ActionView is called another way.
        if (!unlocked)
        {
            return;
        }
        onView?.Invoke(InstanceData);
    }
}
