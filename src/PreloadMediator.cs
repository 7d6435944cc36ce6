/*
 * After two frames, starts the default music and opens the main menu if the tutorial is done, else
 * character selection.
 */
using System.Collections;
using UnityEngine;

public class PreloadMediator : MonoBehaviour {
	IEnumerator Start () {
		
		yield return true;
		yield return true;
		
		Model.Audio.PlayBGM();

		if (Model.State.TutorialComplete) {
			Model.Scene.sceneMainmenu.Transition();
		} else {
			Model.Scene.sceneSelectMC.Transition();
		}
	}
}
