using System.Collections;
using UnityEngine;

public class UIMainmenuIntro : MonoBehaviour
{
    public MainmenuMediator mainmenuMediator;

    public GameObject groupMainmenu;
    public GameObject groupIntroBackground;
    public GameObject groupIntroBackgroundTutorial; // uses differently colored ui

    bool entered;

    /// <summary>
    /// Read live, so the branch chosen at entry reflects the state at that moment.
    /// </summary>
    bool TutorialCompleted => Model.State.TutorialComplete;

    void Start()
    {
        // if player get intro played already, skip.
        if (Model.Session.intro)
        {
            // Intro plays once per session; later loads snap the menu into place and hide the
            // intro.
            DisableIntro();
            return;
        }
        // if player first get into game, play intro 
        Model.Session.intro = true; // mark
        // Exactly one of the two backgrounds is shown, matching the screen EnterGame will go to.
        groupIntroBackground        .SetActive( TutorialCompleted);   // show normal bg 
        groupIntroBackgroundTutorial.SetActive(!TutorialCompleted);   // show tutorial bg 
    }

    void DisableIntro()
    {
        groupMainmenu.transform.localPosition = Vector3.zero;
        gameObject.SetActive(false);
    }
    
    public void EnterGame()
    {
        // Guards against repeated taps starting two slide coroutines at once.
        if(entered)
        {
            return;
        }
        entered = true;

        // The two conditions are exclusive, so exactly one coroutine starts.
        if( TutorialCompleted) StartCoroutine(CoEnterNormal  ());
        if(!TutorialCompleted) StartCoroutine(CoEnterTutorial());
    }

    IEnumerator CoEnterNormal()
    {
        // 0 for normal area, 1 for tutorial area
        mainmenuMediator.uiMainmenu.GoToScreen(0); 

        // group background move up
        // groupMainmenu move to original pos

        for (float i = 0; i < 1; i += Time.deltaTime / 3)
        {
            // Dividing deltaTime by 3 makes the slide last about three seconds; the background
            // rises 1600 units while the menu rises from -1600 to 0.
            float ii = EaseInOutQuad(i);
            groupIntroBackground.transform.localPosition = new Vector3(0, ii * 1600.0f, 0);
            groupMainmenu.transform.localPosition = new Vector3(0, -1600.0f + ii * 1600.0f, 0);
            yield return true;
        }
        // The loop stops before i reaches 1, so the final position is set exactly here.
        groupMainmenu.transform.localPosition = Vector3.zero;

        gameObject.SetActive(false);
    }

    IEnumerator CoEnterTutorial()
    {
        // 0 for normal area, 1 for tutorial area
        mainmenuMediator.uiMainmenu.GoToScreen(1); 

        // group background move up
        // groupMainmenu move to original pos

        for (float i = 0; i < 1; i += Time.deltaTime / 3)
        {
            float ii = EaseInOutQuad(i);
            groupIntroBackgroundTutorial.transform.localPosition = new Vector3(0, ii * 1600.0f, 0);
            groupMainmenu.transform.localPosition = new Vector3(0, -1600.0f + ii * 1600.0f, 0);
            yield return true;
        }
        groupMainmenu.transform.localPosition = Vector3.zero;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Quadratic ease over 0..1: 0.25 gives 0.125, 0.5 gives 0.5, 0.75 gives 0.875.
    /// </summary>
    public static float EaseInOutQuad (float value)
    {
        float start = 0.0f;
        float end = 1.0f;

        value /= 0.5f;
        end -= start;
        if (value < 1) {
            return end * 0.5f * value * value + start;
        }
        value--;
        return -end * 0.5f * (value * (value - 2) - 1) + start;
    }

}
