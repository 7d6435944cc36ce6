/*
 * Shows either the available or the unavailable group for the gacha button, redoes that choice
 * whenever a collectible is unlocked, and passes a press on to onGachaSelect only while gacha is
 * available.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMainmenuGachaButton : MonoBehaviour
{
    public Action onGachaSelect;

    public GameObject   groupAvailable;
    public GameObject   groupNonAvailable;
    public Text         textCost;
    
    private bool gachaAvailable;

    void Start()
    {
        Model.State.collectibleUnlocked += (CollectibleData collectible) =>
        {
            Setup();
        };

        Setup();
    }

    void Setup()
    {
        textCost.text = Model.Rule.gachaCost.ToString();

        gachaAvailable = Model.State.CollectibleAvailable();
        groupAvailable.SetActive(gachaAvailable);
        groupNonAvailable.SetActive(!gachaAvailable);
    }

    public void ActionSelect()
    {
        // Uses the flag cached by the last Setup instead of asking the model again.
        if(!gachaAvailable)
        {
            return;
        }
        onGachaSelect?.Invoke();    
    }
}
