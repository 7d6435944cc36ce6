/*
 * Opens a panel for one furniture instance that samples its picture and shows stars, name and
 * description for the current tier, plus either an experience bar or an upgrade button below the
 * top tier. Upgrades go to the model, and a level-up of the shown furniture closes the panel, so
 * the next Show reads fresh state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


// Displays furniture information
public class UIRoomFurnitureInfo : MonoBehaviour
{
    // groups
    public bool isTutorial;
    public GameObject   groupUpgrade;
    public GameObject   groupExp;

    // misc
    public Text     textHeartRequired;
    public Button   buttonUpgrade;

    // Display, give references to its own sampler
    public FurnitureSampler sampler;

    // display
    public Text     textName;
    public Text     textDescription;
    public List<GameObject> markerStars;

    // exp 
    public Image    fillExp;
    public Text     textExpPercent;

    FurnitureInstance instance; // current furniture

    bool hideOnStart = true;

    public Action onFurnitureInfoOpen;

    void Start()
    {
        if (hideOnStart)
        {
            Hide();
        }
        Model.State.onFurnitureStateLevelup += HideOnLevelup;
    }


    void HideOnLevelup(FurnitureState state)
    {
        if(instance == null)
        {
            return;
        }
        if(state == instance.state)
        {
            Hide();
        }
    }

    // Show the state
    public void Show(FurnitureInstance instance)
    {
        // fetch references
        FurnitureState state = instance.state;
        FurnitureData data = instance.data;
        // The tier is picked by the state's current tier; null data or a null tier list gives
        // null, and the panel stays closed.
        FurnitureData.Tier tier = data?.tiers?[state.tier]; // tier corresponding to current state

        if (tier == null) return; // no upgradable further 

        // Fires before anything is shown; the tutorial listens for it to pass its open-panel step.
        onFurnitureInfoOpen?.Invoke();
        hideOnStart = false;

        gameObject.SetActive(true);
        this.instance = instance;

        sampler.SampleFurniture(instance);

        if (!state.interacted)
        {
            foreach (GameObject s in markerStars)
            {
                s.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < markerStars.Count; i++)
            {
                // Star i lights when i is at most the tier, so tier 0 lights one star and tier 2
                // lights three.
                markerStars[i].SetActive(i <= state.tier);
            }
        }

        textName.text = data.fullname;
        textDescription.text = tier.description;

        // With three tiers, tier 2 is the top one and hides all upgrade and experience UI.
        bool maxtier = state.tier >= data.tiers.Count - 1;
        groupUpgrade    .SetActive(!maxtier);
        groupExp        .SetActive(false);
        groupUpgrade    .SetActive(false);
     
        // Can't level up any further, no more display or logic to take place in this view.
        if (maxtier)
        {
            return;
        }

        textHeartRequired.text = tier.upgradeCost.ToString();
        groupExp        .SetActive(state.expRate< 1.0f);
        if (state.expRate < 1.0f)
        {
            // The percent is truncated, so an expRate of 0.999 shows 99%.
            textExpPercent.text = (int)(state.expRate * 100) + "%";
            fillExp.fillAmount = state.expRate;
        }
        groupUpgrade.SetActive(state.expRate >= 1.0f);

        // upgrade check
        int playerHeartCounts = Model.State.PlayerHeartCount;
        if(isTutorial)
        {
            // The tutorial spends its own heart pool, so affordability is checked against that
            // pool.
            playerHeartCounts = Model.State.tutorialResourceState.heart;
        }
        // Enabled only when experience is full and hearts cover the cost; 50 hearts against a cost
        // of 50 is enough.
        buttonUpgrade.interactable = state.expRate>= 1.0f && !(playerHeartCounts < tier.upgradeCost); // full and has enough resources to upgrade
    }

    // actions
    public void ConfirmUpgrade()
    {
        if(isTutorial)
        {
            Model.State.LevelupTutorialFurniture(instance);
            return;
        }
        Model.State.LevelupFurniture(instance); // tell model to upgrade 
    }

    public void Hide()
    {
        hideOnStart = false;
        gameObject.SetActive(false);
    }
}
