/*
 * Furniture entry that shows a name and log buttons, each of which requests a tier dialogue
 * through onPlayDialogue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRoomTenantFurniture : InstantiableBehaviour<FurnitureInstance> {

    public Action<DialogueData> onPlayDialogue;
    public Text textName;
    public Button[] buttons;
    public override void OnInstantiated() {
        int tier = instanceData.state.tier;
        textName.text = instanceData.data.fullname;
        for (int i = 0; i < buttons.Length; i++) {
            int index = i;
            buttons[i].onClick.AddListener(delegate { OnPlayFurnitureLog(index); });
            // The first log unlocks once the furniture has been interacted with, and log i (i ≥ 1)
            // needs a tier of at least i; for example, tier 2 enables buttons 1 and 2.
            if(i == 0){
                buttons[i].interactable = InstanceData.state.interacted;
            }else{
                buttons[i].interactable = index <= tier;
            }
        }
    }

    public void OnPlayFurnitureLog(int index){
        var f = instanceData;
        onPlayDialogue?.Invoke(f.data.tiers[index].dialogue);
    }
}
