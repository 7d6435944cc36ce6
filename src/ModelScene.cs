/*
 * Every scene change through TransitionTo saves the player state first; the extension lets a scene
 * asset call Transition() directly, routed through Model.Scene.
 */
using UnityEngine;

public class ModelScene : MonoBehaviour
{
	public SerializedSceneAsset sceneMainmenu;
	public SerializedSceneAsset sceneSelectMC;
	public SerializedSceneAsset sceneMainroom;
	public SerializedSceneAsset sceneRoom;

	public void TransitionTo(SerializedSceneAsset scene)
	{
		Model.State.SaveToFile();
		UITransition.TransitionToScene(scene);
	}	
}

public static class ModelSceneExtendSerializedSceneAsset
{
	public static void Transition(this SerializedSceneAsset scene)
	{
		Model.Scene.TransitionTo(scene);
	}
}
