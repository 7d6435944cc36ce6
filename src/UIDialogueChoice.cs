/*
 * Shows a question with one answer button per entry, styled from UIDialogue's current colour and
 * speaker name. It waits until an answer is picked or SkipChoice is called, and publishes the
 * picked index through RecentChoice only after the hide animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogueChoice : MonoBehaviour
{
    [Header("Reference")]
    public UIDialogue uiDialogue = null;

    [Header("Contents")]
    public GameObject groupName = null;
    public Text textName = null;
    public Text textQuestion = null;
    public List<Image> imagesBackground = null;
    public Animator animator = null;
    public List<UIDialogueChoiceEntry> entries = null;

    int recentChoice;
    public int RecentChoice { get { return recentChoice; } }

    bool skipped;

    public IEnumerator CoShow(string question, List<string> answers)
    {
        skipped = false;

        foreach (Image im in imagesBackground)
        {
            im.color = uiDialogue.currentTextBackgroundColor;
        }

        textName.text = uiDialogue.textName.text;
        recentChoice = -1;
        groupName.SetActive(!string.IsNullOrWhiteSpace(textName.text));
        gameObject.SetActive(true);

        animator.Play("Show");

        textQuestion.text = question;

        int choice = -1;
        foreach (var entry in entries)
        {
            entry.gameObject.SetActive(false);
        }
        // Answers beyond the entries are dropped, so 5 answers with 4 entries show the first 4.
        // index copies i so each callback keeps its own value.
        for (int i = 0; i < Mathf.Min(entries.Count, answers.Count); i++)
        {
            int index = i;
            entries[i].SetupChoice(answers[i], () =>
            {
                choice = index;
            });
        }

        while (choice < 0 && !skipped)
        {
            yield return true;
        }

        animator.Play("Hide");
        yield return true;
        // The frame yielded just before lets the animator enter Hide before its normalizedTime is
        // read.
        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return true;
        }
        // Stays -1 while the panel is open and after a skip.
        recentChoice = choice;
        gameObject.SetActive(false);
    }

    public void SkipChoice()
    {
        skipped = true;
    }

    public void ClearChoice()
    {
        recentChoice = -1;
    }
}
