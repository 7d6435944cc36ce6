using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRoomFurnitureMarker : InstantiableBehaviour<FurnitureInstance>
{
    // display
    public Action<FurnitureInstance> onSelected;

    public Text     textName;
    public Image    fillExp;
    public Animator animator;

    public UILevelMarker baseLevelMarker;


    // The furniture data, reference needed because marker is child of other instance
    FurnitureData data;
    FurnitureState state;

    bool interacted;

    /// <summary>
    /// Starts at -1 so the first check always builds the level markers.
    /// </summary>
    int tier = -1;

    public override void OnInstantiated()
    {
        // Takes the world position of the marker, then flattens z so it sits on the UI plane.
        transform.position = instanceData.UIMarkerPosition;
        Vector3 p = transform.localPosition;
        p.z = 0; // reset marker's z position.
        transform.localPosition = p;

        // references
        data            = instanceData.data;
        state           = instanceData.state;

        // setup refresh
        textName.text = data.fullname;
        Model.State.onFurnitureFirstInteract += CheckFurnitureStateUpdated;
        Model.State.onFurnitureStateUpdated += CheckFurnitureStateUpdated;
        Model.State.onFurnitureStateLevelup += CheckFurnitureStateUpdated;
        
        CheckFurnitureStateUpdated(state);
    }

    void CheckFurnitureStateUpdated(FurnitureState state)
    {
        // These events fire for every furniture; only this marker's own state counts.
        if (state != this.state) // the updated state isn't this instance's state.
        {
            return;
        }

        // Markers are rebuilt only when tier or interacted changes, not on every exp tick.
        if (state.tier != tier || state.interacted != interacted)
        {
            // when required, instantiate level marker
            tier = state.tier;
            interacted = state.interacted;

            List<bool> choices = new List<bool>();
            choices.Add(state.interacted); // first check whether current furniture have been interacted
            // One entry per tier: the first shows interaction, each later one whether that tier is
            // reached. With 3 tiers at tier 1: interacted, true, false.
            for (int i = 1; i < data.tiers.Count; i++) // go through each tier, until reach tiers need to upgrade
            {
                choices.Add(i <= tier);    // tier = 0, when 0<=0 this is tier0 so already so true. get on tier 1 next cycle
            }
            baseLevelMarker.ReInstantiate(choices);
        }

        // Setup appearance, maxxed
        if (this.state.tier >= data.tiers.Count - 1)
        {
            animator.Play("Maxxed");
            return;
        }

        // Does not have upgrade points and is not yet max level, therefore normal
        if (this.state.expRate < 1.0f)
        {
            fillExp.fillAmount = this.state.expRate;
            animator.Play("Normal");
            return;
        }

        // has upgrade points and is not max level, shows ready to upgrade
        animator.Play("Levelup");
    }

    // messages //
    public void OnSelected()
    {
        onSelected?.Invoke(instanceData);
    }
}
