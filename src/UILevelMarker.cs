/*
 * Shows the on-state marker when the instance data is true and hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0649

public class UILevelMarker : InstantiableBehaviour<bool>
{
    public GameObject markerOn;

    public override void OnInstantiated(){
        markerOn.SetActive(instanceData);
    }
}
