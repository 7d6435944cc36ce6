/*
 * One answer button: SetupChoice activates it, sets its text and stores the callback that
 * ActionSelect invokes. Before any setup, ActionSelect does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogueChoiceEntry : MonoBehaviour
{
    public Image imageBackground = null;
    public Text textChoice;

    System.Action callback;

    public void SetupChoice(string choiceContent, System.Action callback)
    {
        gameObject.SetActive(true);
        textChoice.text = choiceContent;
        this.callback = callback;
    }

    public void ActionSelect()
    {
        callback?.Invoke();
    }
}
