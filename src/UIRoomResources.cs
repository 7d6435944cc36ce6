using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// For displaying in room resources UI
public class UIRoomResources : MonoBehaviour
{
    public bool isTutorial;

    // gameObjects
    public GameObject   groupRecovery;

    // displayers 
    public Text         textRecoverTime;
    public Text         textHeartAmount;
    public Image        imageEnergyFillAmount;

    // animation
    public Animator     panelAnim;
    public Animator     heartAnim;
    public Transform    heartCollectSource;
    
    // piled on 
    List<Animator> heartAnims = new List<Animator>();

    [NonSerialized]
    public long recoveryTimestamp;

    int heartAnimIndex;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Setup anim, heart anims are instantiated later.
        heartAnim.gameObject.SetActive(false);
        // A pool of 60 hearts reused in turn; the 61st collect reuses the first while it may still
        // be flying.
        for (int i = 0; i < 60; i++)
        {
            heartAnims.Add(Instantiate(heartAnim, heartAnim.transform.parent));
        }

        // Setup listeners 
        // Subscribe to state changes 
        Model.State.onEnergyRatioChange += UpdateEnergyRatio;
        Model.State.onNewEnergyRecoverTimestamp += SetRecoveryTimestamp;
        Model.State.onHeartCollected += PlayCollectHeart;
        Model.State.onPlayerHeartSpent += UpdateAfterSpent;
        HeartCount = Model.State.PlayerHeartCount;

        // wait two ticks for references to instantiate
        yield return true;
        yield return true;

        // Tutorial mode swaps to the tutorial events after the wait; hearts collected during those
        // two frames go to the normal handlers.
        if(isTutorial)
        {
            Model.State.onEnergyRatioChange -= UpdateEnergyRatio;
            Model.State.onNewEnergyRecoverTimestamp -= SetRecoveryTimestamp;
            Model.State.onHeartCollected -= PlayCollectHeart;
            Model.State.onPlayerHeartSpent -= UpdateAfterSpent;

            Model.State.onTutorialEnergyRatioChange += UpdateEnergyRatio;
            Model.State.onTutorialHeartCollected += PlayCollectHeart;
            Model.State.onTutorialPlayerHeartSpent += UpdateAfterSpent;
            HeartCount = Model.State.tutorialResourceState.heart;

            // The tutorial has no energy recovery, so the timer is hidden.
            groupRecovery.SetActive(false);
        }
        else
        {
            // load up initial value
            UpdateEnergyRatio(Model.State.StaminaLeftRatio);
            SetRecoveryTimestamp(Model.State.RecoveryTimeStamp);
            UpdateRecoveryTimestamp(); // prime
            StartCoroutine(CoUpdateRecoveryTimeStamp());
        }
    }
    
    IEnumerator CoUpdateRecoveryTimeStamp()
    {
        while (true)
        {         
            // Checking every half second is enough for a clock that shows whole seconds.
            yield return new WaitForSeconds(0.5f);// 0.5 second interval is fast enough for what this preety simple gui structure need and save loads of performance.
            UpdateRecoveryTimestamp();
        }
    }

    void SetRecoveryTimestamp(long timestamp)
    {
        recoveryTimestamp = timestamp;
        UpdateRecoveryTimestamp();
    }

    void UpdateRecoveryTimestamp()
    {
        // close / open groupRecovery if energy recovering
        bool recovering = DateTime.Now.Ticks < recoveryTimestamp;

        // set display
        if(recovering && !groupRecovery.activeSelf)
        {
            groupRecovery.SetActive(true);
        }

        if(!recovering && groupRecovery.activeSelf)
        {
            groupRecovery.SetActive(false);
        }

        // chagne clock 
        if(recovering)
        {
            long diff = recoveryTimestamp - DateTime.Now.Ticks;
            // 00:00 format, display minute and second 
            // time calcualted in ticks
            string second       = (diff % TimeSpan.TicksPerMinute / TimeSpan.TicksPerSecond).ToString("D2");
            // Minutes are not wrapped at 60; long waits show minutes above 59.
            string minute       = (diff / TimeSpan.TicksPerMinute).ToString("D2"); 
            textRecoverTime.text    = minute + ":"+ second;
        }
    }

    int HeartCount
    {
        set
        {
            // Shown zero-padded to 8 digits: 1234 shows as 00001234.
            textHeartAmount.text = value.ToString("D8");
        }
    }
    void PlayCollectHeart(int count)
    {
        int heartCount = Model.State.PlayerHeartCount;
        if (isTutorial)
        {
            heartCount = Model.State.tutorialResourceState.heart;
        }

        if (heartCollectSource == null) // no animation, directly update display
        {
            HeartCount = heartCount;
            return;
        }
        // play heart animation and display
        StartCoroutine(CoPlayCollectHeart());
    }

    IEnumerator CoPlayCollectHeart()
    {
        // instantiate elements
        int heartCount = Model.State.PlayerHeartCount;
        if (isTutorial)
        {
            heartCount = Model.State.tutorialResourceState.heart;
        }

        Animator anim       = heartAnims[heartAnimIndex]; // anim publisher
        heartAnimIndex      = (heartAnimIndex+1)% heartAnims.Count; // increbent and loopback

        Vector3 pos_from    = heartCollectSource.position; // animate scene world pos to ui world pos 
        Vector3 pos_to      = panelAnim.transform.position;

        //show
        anim.gameObject.SetActive(true);
        // Random.Range with ints excludes the top value, so the tilt is -30 to 29 degrees.
        anim.transform.localEulerAngles = new Vector3(0,0, UnityEngine.Random.Range(-30,30)); // spin a little bit each miniature heart
        anim.Play("Play", 0, 0);

        // Each heart flies for about 1.33 seconds before the panel pings.
        for (float ratio = 0; ratio < 1.0f; ratio += Time.deltaTime / 1.33333f)
        {
            anim.transform.position = Vector3.Lerp(pos_from, pos_to, ratio);//just lerps
            yield return true;
        }

        // play animation and update display 
        panelAnim.Play("Ping", 0, 0);
        HeartCount = heartCount;

        //hide
        anim.gameObject.SetActive(false);
    }

    // Actions/interactions with the Resource

    // Updates energey 
    public void UpdateEnergyRatio(float ratio)
    {
        // Clamped because the fill only accepts 0..1.
        ratio = Mathf.Clamp01(ratio);
        imageEnergyFillAmount.fillAmount = ratio;
    }

    void UpdateAfterSpent(int spentAmount)
    {
        // delete all animation piled on.
        StopAllCoroutines();
        if (!isTutorial) StartCoroutine(CoUpdateRecoveryTimeStamp());
        foreach(Animator anim in heartAnims)
        {
            anim.gameObject.SetActive(false);
        }

        // update anim
        panelAnim.Play("Ping", 0, 0);
        int heartCount = Model.State.PlayerHeartCount;
        if (isTutorial)
        {
            heartCount = Model.State.tutorialResourceState.heart;
        }

        HeartCount = heartCount;
    }
}
