/*
 * Plays a dialogue script as an overlay. PlayDialogue activates the panel and runs CoPlayDialogue.
 * CoPlayDialogue resets the view, walks the DialogueData instruction nodes in CoPlayDialogueData,
 * fades out background sound, triggers hide and raises onDialogueComplete. Each node type maps to
 * a Step or Play method that changes the portrait, name, colour, background, foreground, sound or
 * choices, and the walk waits on the steps that are coroutines. Lines type out in
 * CoUpdateDialogueText and then wait for next, which FunctionConfirmNext or SkipDialogue sets.
 * UIDialogueChoice collects answers, and its RecentChoice drives later ifChoice branches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class UIDialogue : MonoBehaviour
{
    /// <summary>
    /// Receives the show, hide, portrait and dialogue triggers; Hide only sets its hide trigger and
    /// does not deactivate the GameObject itself.
    /// </summary>
    public Animator animator = null;
    /// <summary>
    /// Parent of the single portrait instance that SetPortrait creates and ClearPortrait destroys.
    /// </summary>
    public Transform portraitContainer = null;

    [Header("Texts")]
    public Text textName;
    public Text textDialogue;

    [Header("Backgrounds and Foregrounds")]
    public Animator animBg;
    public Image imageBg;
    public Animator animFg;
    public Image imageFg;
    /// <summary>
    /// Recoloured together by SetDialogueColor and ResetDialogueColor.
    /// </summary>
    public List<Image> colorTextBackgrounds;
    public GameObject groupPanelName;
    public Color neutralTextBackgroundColor;
    /// <summary>
    /// Last colour applied to the text backgrounds; UIDialogueChoice copies it so its panel matches
    /// the current speaker.
    /// </summary>
    [HideInInspector]
    public Color currentTextBackgroundColor;

    [Header("Choices")]
    public UIDialogueChoice dialogueChoice;

    /// <summary>
    /// Passed to each new portrait's SetSortingLayer.
    /// </summary>
    public int portraitSortOrder = 11;
    /// <summary>
    /// Copied onto the current portrait by Update only when it differs from lastSpriteAlpha; the -1
    /// start value makes the first Update always apply it.
    /// </summary>
    [Range(0f, 1f)]
    public float spriteAlpha = 1f;
    float lastSpriteAlpha = -1f;
    /// <summary>
    /// Starts true so Awake hides the panel. When PlayDialogue runs before Awake, Show clears it
    /// first, so the Awake triggered by SetActive(true) keeps the panel visible.
    /// </summary>
    bool hiding = true;

    /// <summary>
    /// Set by SkipDialogue and checked before each node and while waiting for input; reset when a
    /// new dialogue starts.
    /// </summary>
    bool skipped = false;
    /// <summary>
    /// Full text of the line being shown; it is null until the first line, which keeps ShowDialogue
    /// from opening an empty box.
    /// </summary>
    string currentLine;
    PortraitInstance currentPortrait;
    PortraitInstance.Mood currentMood;

    /// <summary>
    /// Raised after a dialogue ends and hides, or right away when the data is empty; never raised
    /// for null data.
    /// </summary>
    public Action onDialogueComplete;

    /// <summary>
    /// Runtime-only replacement for the main character's skin, taking precedence in IsMCSkin,
    /// IsMCSkinName and CurrentMCSkin.
    /// </summary>
    [NonSerialized]
    public CharacterDataSkin overrideMCSkin;

    void Awake()
    {
        if (hiding)
        {
            gameObject.SetActive(false);
        }

        currentTextBackgroundColor = neutralTextBackgroundColor;
    }

    void Show()
    {
        hiding = false;
        gameObject.SetActive(true);
        // Background music stays muffled for the whole dialogue; Hide restores it.
        Model.Audio.SetBGMMuffled(true);
    }

    public void Hide()
    {
        animator.SetTrigger("hide");
        Model.Audio.SetBGMMuffled(false);
    }

    void Clear()
    {
    }

    void ShowPortrait()
    {
        // Resetting the opposite trigger keeps a pending hide from firing after this show; the
        // other show and hide pairs do the same.
        animator.ResetTrigger("portrait_hide");
        animator.SetTrigger("portrait_show");
    }

    void HidePortrait()
    {
        animator.ResetTrigger("portrait_show");
        animator.SetTrigger("portrait_hide");
    }

    void ShowDialogue()
    {
        if (currentLine == null)
        {
            return;
        }
        animator.ResetTrigger("dialogue_hide");
        animator.SetTrigger("dialogue_show");
    }

    void HideDialogue()
    {
        animator.ResetTrigger("dialogue_show");
        animator.SetTrigger("dialogue_hide");
    }

    void Update()
    {
        // A portrait made by SetPortrait starts at alpha 0 and receives spriteAlpha the next time
        // that value changes.
        if (spriteAlpha != lastSpriteAlpha)
        {
            if (currentPortrait != null)
            {
                currentPortrait.alpha = spriteAlpha;
            }
            lastSpriteAlpha = spriteAlpha;
        }
    }

    /// <summary>
    /// Replaces any current portrait with a clone of template under portraitContainer, centred,
    /// scaled by 100 and fully transparent.
    /// </summary>
    void SetPortrait(PortraitInstance template)
    {
        ClearPortrait();

        currentPortrait = Instantiate(template, portraitContainer);
        currentPortrait.transform.localPosition = Vector3.zero;
        currentPortrait.transform.localScale = Vector3.one * 100f;
        currentPortrait.SetSortingLayer(portraitSortOrder);
        currentPortrait.alpha = 0f;
    }

    /// <summary>
    /// Swaps the portrait's base sprite for baseMods[modIndex]. A missing portrait, renderer or
    /// list, or an index outside 0..Count-1, leaves it unchanged; with 3 mods, index 2 applies and
    /// index 3 is ignored.
    /// </summary>
    void ModBasePortrait(int modIndex)
    {
        if (currentPortrait == null)
        {
            return;
        }
        if (currentPortrait.baseSpriteRenderer == null || currentPortrait.baseMods == null)
        {
            return;
        }
        if (modIndex < 0 || modIndex >= currentPortrait.baseMods.Count)
        {
            return;
        }

        currentPortrait.baseSpriteRenderer.sprite = currentPortrait.baseMods[modIndex];
    }

    void ClearPortrait()
    {
        // Unity's object truth test skips a portrait already destroyed elsewhere, while the field
        // is still nulled below.
        if (currentPortrait)
        {
            Destroy(currentPortrait.gameObject);
        }
        currentPortrait = null;
    }

    void SetName(string name)
    {
        groupPanelName.SetActive(true);
        textName.text = name;
    }

    void ClearName()
    {
        groupPanelName.SetActive(false);
    }

    void SetDialogueColor(Color color)
    {
        currentTextBackgroundColor = color;
        foreach (Image image in colorTextBackgrounds)
        {
            image.color = color;
        }
    }

    void ResetDialogueColor()
    {
        currentTextBackgroundColor = neutralTextBackgroundColor;
        foreach (Image image in colorTextBackgrounds)
        {
            image.color = neutralTextBackgroundColor;
        }
    }

    /// <summary>
    /// Null data does nothing and raises no callback; empty data completes at once without showing
    /// the panel.
    /// </summary>
    public void PlayDialogue(DialogueData data)
    {
        if (data == null)
        {
            return;
        }
        if (data.Empty)
        {
            onDialogueComplete?.Invoke();
            return;
        }
        // Show runs first because Unity cannot start a coroutine on an inactive GameObject.
        Show();
        StartCoroutine(CoPlayDialogue(data));
    }

    /// <summary>
    /// Ends playback early. The choice panel stops waiting, next finishes a typing line and
    /// releases the input wait, and skipped stops the node walk before its next node.
    /// </summary>
    public void SkipDialogue()
    {
        dialogueChoice.SkipChoice();
        next = true;
        skipped = true;
    }

    /// <summary>
    /// Resets the view, plays the data, then fades out background sound before Hide and
    /// onDialogueComplete. Null and empty data are handled as in PlayDialogue.
    /// </summary>
    public IEnumerator CoPlayDialogue(DialogueData data)
    {
        if (data == null)
        {
            yield break;
        }
        if (data.Empty)
        {
            onDialogueComplete?.Invoke();
            yield break;
        }

        skipped = false;
        dialogueChoice.gameObject.SetActive(false);

        animFg.Play("Default");
        animBg.Play("Default");
        Show();

        ClearPortrait();

        textName.text = textDialogue.text = "";
        currentLine = null;
        currentMood = PortraitInstance.Mood.none;

        yield return new WaitForSeconds(0.1f);

        yield return CoPlayDialogueData(data);

        yield return CoStopSoundBg();
        Hide();

        onDialogueComplete?.Invoke();
    }

    /// <summary>
    /// Walks the instruction tree from StartingInstructionNode for the top-level data and,
    /// recursively, for subDialogue nodes. Each walk starts from a cleared portrait, name, text and
    /// colour.
    /// </summary>
    IEnumerator CoPlayDialogueData(DialogueData data)
    {
        if (data == null)
        {
            yield break;
        }

        ClearPortrait();
        ClearName();

        textName.text = textDialogue.text = "";
        currentLine = null;
        currentMood = PortraitInstance.Mood.none;
        ResetDialogueColor();

        yield return new WaitForSeconds(0.1f);

        var node = data.instruction.StartingInstructionNode;

        while (node != null)
        {
            // Skipping is only checked here, so a step that is already running finishes first.
            if (skipped)
            {
                break;
            }

            var type = node.type;
            var value = node.value;

            // Branch nodes go to their child when the test passes and to next otherwise. With no
            // child they fall through to the generic move below, which also goes to next.
            if (type == "ifMCSkin" && node.child != null)
            {
                if (IsMCSkin(value))
                {
                    node = node.child;
                }
                else
                {
                    node = node.next;
                }
                continue;
            }
            if (type == "ifMCName" && node.child != null)
            {
                if (IsMCSkinName(value))
                {
                    node = node.child;
                }
                else
                {
                    node = node.next;
                }
                continue;
            }

            // Each node matches at most one type. Coroutine steps are awaited so the walk pauses
            // on them, while colour, skin mod and sound nodes take effect at once.
            if (type == "command")
            {
                yield return StepCommand((DialogueData.Command)value);
            }

            if (type == "skin")
            {
                yield return StepSetSkin((CharacterDataSkin)value);
            }

            if (type == "skinMC")
            {
                yield return StepSetSkinMC();
            }

            if (type == "skinMod")
            {
                ModBasePortrait((int)value);
            }

            if (type == "portraitCharacter")
            {
                yield return StepPortraitCharacter((CharacterData)value);
            }

            if (type == "portrait")
            {
                yield return StepPortrait((PortraitInstance)value);
            }

            if (type == "dialogueColor")
            {
                StepSetColor((string)value);
            }

            if (type == "mood")
            {
                yield return StepMood((PortraitInstance.Mood)value);
            }

            if (type == "setName")
            {
                yield return StepSetName((string)value);
            }

            if (type == "line")
            {
                yield return StepLine((string)value);
            }

            if (type == "background")
            {
                yield return StepBackground((Sprite)value);
            }

            if (type == "foreground")
            {
                yield return StepForeground((Sprite)value);
            }

            // Plays another DialogueData in full at this point; it clears portrait and name at its
            // start and hides its portrait at its end.
            if (type == "subDialogue")
            {
                yield return CoPlayDialogueData((DialogueData)value);
            }

            if (type == "soundBg")
            {
                PlaySoundBg((AudioClip)value);
            }

            if (type == "soundClip")
            {
                PlaySoundClip((AudioClip)value);
            }

            if (type == "soundVoice")
            {
                PlaySoundVoice((AudioClip)value);
            }


            // The answers are read from the child nodes, so the walk moves to next instead of
            // descending into them.
            if (type == "getChoices")
            {
                yield return StepGetChoices((string)value, node);
                node = node.next;
                continue;
            }
            // RecentChoice is the zero-based index picked at the last getChoices, or -1 after a
            // skip or CLEAR_CHOICE, which matches no branch. Picking the second answer sets 1, so
            // only ifChoice 1 enters its child.
            if (type == "ifChoice")
            {
                if (node.child != null && dialogueChoice.RecentChoice == (int)value)
                {
                    node = node.child;
                }
                else
                {
                    node = node.next;
                }
                continue;
            }

            // Other nodes descend into their children first; how the walk reaches later siblings
            // depends on the next links of the instruction set.
            if (node.child != null)
            {
                node = node.child;
            }
            else
            {
                node = node.next;
            }
        }

        // A portrait left on screen is hidden, and the walk waits briefly for the hide triggers
        // before returning.
        if (currentPortrait != null)
        {
            HidePortrait();
            HideDialogue();

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Tests whether skinData is the main character's skin: the saved skin, else the default skin,
    /// with overrideMCSkin winning over both. Null or non-skin values give false.
    /// </summary>
    bool IsMCSkin(object skinData)
    {
        if (skinData == null)
        {
            return false;
        }
        if (!(skinData is CharacterDataSkin))
        {
            return false;
        }
        var skin = (CharacterDataSkin)skinData;
        var MCSkin = Model.State.GetMainCharacterCurrentSkin();
        if (MCSkin == null)
        {
            MCSkin = Model.State.MainCharacterData.defaultSkin;
        }
        if (overrideMCSkin != null)
        {
            MCSkin = overrideMCSkin;
        }
        return MCSkin == skin;
    }

    /// <summary>
    /// Uses the same fallback as IsMCSkin but compares fullname with the string, so different skin
    /// objects with the same name also match.
    /// </summary>
    bool IsMCSkinName(object skinName)
    {
        if (!(skinName is string))
        {
            return false;
        }
        var nameStr = (string)skinName;
        var MCSkin = Model.State.GetMainCharacterCurrentSkin();
        if (MCSkin == null)
        {
            MCSkin = Model.State.MainCharacterData.defaultSkin;
        }
        if (overrideMCSkin != null)
        {
            MCSkin = overrideMCSkin;
        }
        return MCSkin.fullname == nameStr;
    }

    /// <summary>
    /// Commands fire their hide animations and then wait: 0.4 s before the portrait is destroyed,
    /// 0.6 s for the text box, and 0.33 s for the background or foreground. CLEAR_CHOICE sets
    /// RecentChoice to -1.
    /// </summary>
    IEnumerator StepCommand(DialogueData.Command command)
    {
        if (command == DialogueData.Command.CLEAR_NAME)
        {
            textName.text = "";
            ClearName();
        }
        if (command == DialogueData.Command.CLEAR_PORTRAIT)
        {
            HidePortrait();
            HideDialogue();

            yield return new WaitForSeconds(0.4f);

            ClearPortrait();
        }
        if (command == DialogueData.Command.CLEAR_LINE)
        {
            HideDialogue();
            yield return new WaitForSeconds(0.6f);
        }
        if (command == DialogueData.Command.CLEAR_BACKGROUND)
        {
            animBg.Play("Hide");
            yield return new WaitForSeconds(0.33f);
        }
        if (command == DialogueData.Command.CLEAR_FOREGROUND)
        {
            animFg.Play("Hide");
            yield return new WaitForSeconds(0.33f);
        }
        if (command == DialogueData.Command.CLEAR_CHOICE)
        {
            dialogueChoice.ClearChoice();
        }
    }

    /// <summary>
    /// Null clears the portrait at once without a hide animation; otherwise a new portrait starts
    /// in the normal mood and its show trigger fires.
    /// </summary>
    IEnumerator StepPortrait(PortraitInstance portrait)
    {
        if (portrait == null)
        {
            ClearPortrait();
            yield break;
        }
        SetPortrait(portrait);
        currentPortrait.CurrentMood = PortraitInstance.Mood.normal;
        ShowPortrait();
        yield return true;
    }

    /// <summary>
    /// Sets the name text, dialogue colour and portrait from one skin. The name panel is not
    /// activated here, so the name shows only if an earlier SetName left the panel on.
    /// </summary>
    IEnumerator StepSetSkin(CharacterDataSkin skin)
    {
        if (skin == null)
        {
            ClearPortrait();
            ClearName();
            yield break;
        }
        textName.text = skin.fullname;
        SetDialogueColor(skin.dialogueColor);
        yield return StepPortrait(skin.portrait);
    }

    /// <summary>
    /// The main character's saved skin, or overrideMCSkin when that is set.
    /// </summary>
    CharacterDataSkin CurrentMCSkin => overrideMCSkin != null ? overrideMCSkin : Model.State.GetMainCharacterCurrentSkin();

    IEnumerator StepSetSkinMC()
    {
        // Unlike the ifMC checks, this ignores the default skin; a null skin clears portrait and
        // name.
        var MCSkin = CurrentMCSkin;
        yield return StepSetSkin(MCSkin);
    }

    /// <summary>
    /// Shows the portrait of the character's saved skin, falling back to its default skin; with
    /// neither, the current portrait stays.
    /// </summary>
    IEnumerator StepPortraitCharacter(CharacterData character)
    {
        if (character == null)
        {
            ClearPortrait();
            yield break;
        }
        var currentSkin = Model.State.GetCharacterCurrentSkin(character.name);
        if (currentSkin == null)
        {
            currentSkin = character.defaultSkin;
        }
        if (currentSkin == null)
        {
            yield break;
        }

        yield return StepPortrait(currentSkin.portrait);
    }

    /// <summary>
    /// The mood is stored even with no portrait, but a later StepPortrait starts the new portrait
    /// in the normal mood.
    /// </summary>
    IEnumerator StepMood(PortraitInstance.Mood mood)
    {
        currentMood = mood;
        if (currentPortrait != null)
        {
            currentPortrait.CurrentMood = mood;
        }
        yield return true;
    }

    /// <summary>
    /// Replaces [[MC]] with the main character's full name. If name or CurrentMCSkin is null, the
    /// exception is swallowed and the text is used as given.
    /// </summary>
    IEnumerator StepSetName(string name)
    {
        try
        {
            name = name.Replace("[[MC]]", CurrentMCSkin.fullname);
        }catch { }
        SetName(name);
        yield return true;
    }

    /// <summary>
    /// Applies the same [[MC]] replacement, then types the line out and waits for the player.
    /// </summary>
    IEnumerator StepLine(string line)
    {
        try
        {
            line = line.Replace("[[MC]]", CurrentMCSkin.fullname);
        }catch { }
        currentLine = line;
        textDialogue.text = "";
        ShowDialogue();
        yield return CoUpdateDialogueText();
    }


    /// <summary>
    /// Accepts whatever ColorUtility.TryParseHtmlString parses, such as #RRGGBB or a colour name;
    /// anything else resets to the neutral colour.
    /// </summary>
    void StepSetColor(string color_str)
    {
        if (!ColorUtility.TryParseHtmlString(color_str, out Color color))
        {
            ResetDialogueColor();
            return;
        }
        SetDialogueColor(color);
    }
    
    /// <summary>
    /// Null plays Hide. Otherwise the new sprite is set and Show restarts from time 0 even when
    /// already showing. Both paths wait 0.33 s.
    /// </summary>
    IEnumerator StepBackground(Sprite bgSprite)
    {
        if (bgSprite == null)
        {
            animBg.Play("Hide");
            yield return new WaitForSeconds(0.33f);
            yield break;
        }
        imageBg.sprite = bgSprite;
        animBg.Play("Show", 0, 0f);
        yield return new WaitForSeconds(0.33f);
    }
    
    /// <summary>
    /// Works as StepBackground does, for the foreground layer.
    /// </summary>
    IEnumerator StepForeground(Sprite fgSprite)
    {
        if (fgSprite == null)
        {
            animFg.Play("Hide");
            yield return new WaitForSeconds(0.33f);
            yield break;
        }
        imageFg.sprite = fgSprite;
        animFg.Play("Show", 0, 0f);
        yield return new WaitForSeconds(0.33f);
    }

    /// <summary>
    /// Collects the line nodes under this node, stopping at the first node whose indent is not
    /// deeper. A getChoices at indent 0 with "Yes" and "No" at indent 1, then a node at indent 0,
    /// gives two answers. With no answers, no panel appears and RecentChoice keeps its value.
    /// </summary>
    IEnumerator StepGetChoices(string value, InstructionSet.InstructionNode node)
    {
        int indent = node.indent;

        List<string> choices = new List<string>();
        node = node.child;
        while (node != null)
        {
            if (node.indent <= indent)
            {
                break;
            }
            if (node.type == "line")
            {
                choices.Add((string)node.value);
            }
            node = node.next;
        }
        if (choices.Count <= 0)
        {
            yield break;
        }

        //show the question
        yield return dialogueChoice.CoShow(value, choices);
    }

    void PlaySoundBg(AudioClip value)
    {
        // Stops an earlier fade-in by name, so it cannot keep running.
        StopCoroutine("CoPlaySoundBg");
        StartCoroutine("CoPlaySoundBg", value);
    }

    /// <summary>
    /// Fades out any playing track, then sets the new clip; a null clip leaves the channel silent.
    /// Otherwise the clip plays looping, with volume rising from 0 to 1 over about 0.2 s, about 12
    /// frames at 60 fps.
    /// </summary>
    IEnumerator CoPlaySoundBg(AudioClip value)
    {
        audioSourceBG.type = AudioSourceWrapper.Type.BGM;
        yield return CoStopSoundBg();
        audioSourceBG.Source.clip = value;
        if (value == null)
        {
            yield break;
        }
        yield return true;
        audioSourceBG.Source.Play();
        for (float t = 0f; t < 1f; t += Time.deltaTime / 0.2f)
        {
            audioSourceBG.Volume = t;
            audioSourceBG.Source.loop = true;
            yield return true;
        }
        audioSourceBG.Volume = 1f;
    }

    /// <summary>
    /// Lerps from the current volume to 0 over about 0.2 s and then stops; does nothing when no
    /// track is playing.
    /// </summary>
    IEnumerator CoStopSoundBg()
    {
        if (!audioSourceBG.Source.isPlaying)
        {
            yield break;
        }

        float temp_volume = audioSourceBG.Volume;
        for (float t = 0f; t < 1f; t += Time.deltaTime / 0.2f)
        {
            audioSourceBG.Volume = Mathf.Lerp(temp_volume, 0f, t);
            yield return true;
        }

        audioSourceBG.Source.Stop();
    }

    
    void PlaySoundClip(AudioClip value)
    {
        if (value == null)
        {
            return;
        }
        StartCoroutine(CoPlaySoundClip(value));
    }

    /// <summary>
    /// Clones the background-sound wrapper as a one-shot SFX source beside it and destroys the
    /// clone once the clip stops, so overlapping clips each get their own source.
    /// </summary>
    IEnumerator CoPlaySoundClip(AudioClip value)
    {
        var instance = Instantiate(audioSourceBG, audioSourceBG.Source.transform.parent);
        instance.type = AudioSourceWrapper.Type.SFX;
        instance.Source.loop = false;
        instance.Volume = 1f;
        instance.Source.clip = value;

        instance.Play();
        yield return true;

        while (instance.Source.isPlaying)
        {
            yield return true;
        }

        Destroy(instance.gameObject);
    }

    void PlaySoundVoice(AudioClip value)
    {
        if (value == null)
        {
            return;
        }
        StartCoroutine(CoPlaySoundVoice(value));
    }

    /// <summary>
    /// Works as CoPlaySoundClip does, with the clone typed VOICE.
    /// </summary>
    IEnumerator CoPlaySoundVoice(AudioClip value)
    {
        var instance = Instantiate(audioSourceBG, audioSourceBG.Source.transform.parent);
        instance.type = AudioSourceWrapper.Type.VOICE;
        instance.Source.loop = false;
        instance.Volume = 1f;
        instance.Source.clip = value;

        instance.Play();
        yield return true;

        while (instance.Source.isPlaying)
        {
            yield return true;
        }

        Destroy(instance.gameObject);
    }

    // Audio stuff

    [Header("Audio")]
    public AudioSourceWrapper audioSourceBG;

    // Animation events

    bool next;
    /// <summary>
    /// True only while a fully shown line waits for input; the two animation-event handlers below
    /// act only then.
    /// </summary>
    bool pending;

    /// <summary>
    /// During typing this shows the full line at once; during the wait it advances to the next
    /// node.
    /// </summary>
    public void FunctionConfirmNext()
    {
        next = true;
    }

    public void FunctionShowDialogue()
    {
        if (pending)
        {
            ShowDialogue();
        }
    }

    public void FunctionHideDialogue()
    {
        if (pending)
        {
            HideDialogue();
        }
    }

    /// <summary>
    /// Reveals currentLine one character per frame with Substring(0, i) for i from 0 to its length,
    /// so "Hi" shows "", "H", "Hi" over three frames. If next is set, the full line appears and
    /// typing stops. next is then cleared so the same press does not also advance, and the method
    /// waits for another next or a skip.
    /// </summary>
    IEnumerator CoUpdateDialogueText()
    {
        next = false;
        textDialogue.text = "";


        for (int i = 0; i <= currentLine.Length; i++)
        {
            if (next)
            {
                textDialogue.text = currentLine;
                break;
            }
            if (i > currentLine.Length)
            {
                i = currentLine.Length;
            }
            textDialogue.text = currentLine.Substring(0, i);

            yield return true;
        }

        next = false;
        pending = true;

        while (!next && !skipped)
        {
            yield return true;
        }
        pending = false;

    }
}
