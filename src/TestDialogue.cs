/*
 * Plays the assigned dialogue at start, after handing the main character skin override to the
 * dialogue UI.
 */
using UnityEngine;

public class TestDialogue : MonoBehaviour {

    public DialogueData data;
    public UIDialogue dialogue;
    public CharacterDataSkin overrideMCSkin;

    void Start() {
        this.dialogue.overrideMCSkin = overrideMCSkin;
        this.dialogue.PlayDialogue(this.data);
    }
}
