/*
 * Changes scenes with a fade-out before loading when a UITransition exists in the scene, and loads
 * at once when none does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
#pragma warning disable 0649

public class UITransition : MonoBehaviour {
    public Animator anim;

    public static void TransitionToScene(SerializedSceneAsset scene){
        // Looks for any active UITransition among the loaded objects.
        var transition = FindObjectOfType<UITransition>();
        if(transition == null){
            SceneManager.LoadScene(scene.path);
            return;
        }
        transition.MakeTransition(scene);
    }

    /// <summary>
    /// The new scene's transition fades in; with none in the scene, nothing happens.
    /// </summary>
    public static void TransitionFromScene(){
        var transition = FindObjectOfType<UITransition>();
        if(transition == null){
            return;
        }
        transition.anim.Play("FadeIn");
    }

    void MakeTransition(SerializedSceneAsset scene){
        StartCoroutine(CoMakeTransition(scene));
    }

    IEnumerator CoMakeTransition(SerializedSceneAsset scene){
        anim.Play("FadeOut");
        // The load waits 0.8 seconds of scaled time so the fade-out animation can play first.
        yield return new WaitForSeconds(0.8f);
        SceneManager.LoadScene(scene.path);
    }
}
