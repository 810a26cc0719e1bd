/*
 * Runs the my-page tutorial on top of UITutorial. Awake registers two checks on
 * Common.userData.TutorialId and pairs each with a step coroutine in guideline; Start waits for
 * shared data and then starts Run. Each step hides the daily mission label, takes control, draws a
 * half-transparent mask and a message texture on their own panel, waits for a click, then destroys
 * the panel and cleans up. The steps advance TutorialId, and MyPageInit's Start waits for this
 * object to be destroyed before its popups.
 */
using UnityEngine;
using System.Collections;
using System;

public class MyPageTutorial : UITutorial
{
	void Awake ()
    {
        checkList.Add(new Func<bool>(check_SetUserName));
        checkList.Add(new Func<bool>(check_Formation));

        guideline.Add(new Func<bool>(check_SetUserName), new Func<IEnumerator>(setUserName));
        guideline.Add(new Func<bool>(check_Formation), new Func<IEnumerator>(formation));
        
	}

    IEnumerator Start()
    {
        while (Common.instance == null || !Common.masterData.IsSetData || !Common.userData.IsInitialized)
            yield return null;

        StartCoroutine(Run());
    }

    /// <summary>
    /// Runs when TutorialId is 5. It points at Button_BP and waits for a tap on it, opens BpSelect,
    /// and waits until FormationTutorial is gone and BpSelect's Main has closed. It then sets
    /// TutorialId to 6 and shows a second message until the next click.
    /// </summary>
    IEnumerator formation()
    {
        takeControl();

        MyPageInit myPageInit = FindObjectOfType<MyPageInit>();
        GameObject labelDM = myPageInit.transform.Find("Label_DailyMission").gameObject;
        labelDM.SetActive(false);

        UIPanel panel = addPanel();
        UITexture mask = NGUITools.AddChild<UITexture>(panel.gameObject);

        mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER18_1");
        prepareMask(mask);

        Texture tt = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_17");
        UITexture messageTexture = NGUITools.AddChild<UITexture>(panel.gameObject);
        setTexture(messageTexture, tt, new Rect(0.0f, 0.125f, 0.5f, 0.22f), new Vector2(0.0f, 300.0f));
        messageTexture.depth = 1;

        pointFinger(new Vector2(-154.0f, -346.0f), new Vector2(-80.0f, -358.0f));

        // Found by its full scene path, so renaming anything in that hierarchy makes Find return
        // null here; the tap is tested against the real button's collider through its own camera.
        BoxCollider collider = GameObject.Find("UI Root (2D)").transform.Find("Camera/MyPage/Button_BP").GetComponent<BoxCollider>();
        Camera cam = NGUITools.FindInParents<Camera>(collider.gameObject);
        yield return StartCoroutine(waitForClick(cam, collider));

        Destroy(panel.gameObject);

        GuiCameraLayerMaskManager.Retrieve();

        BpSelect bp = BpSelect.Inst();
        bp.Show();

        // FindObjectOfType runs once; the loop ends when that object is destroyed, or immediately
        // if none existed.
        UITutorial ft = FindObjectOfType<FormationTutorial>();
        while (null != ft)
            yield return null;

        GameObject bsg = bp.gameObject.transform.Find("Main").gameObject;
        while (bsg.activeSelf)
            yield return null;

        Common.userData.TutorialId = 6;
        takeControl();

        panel = addPanel();
        mask = NGUITools.AddChild<UITexture>(panel.gameObject);

        mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER19_02");
        prepareMask(mask);

        tt = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_18");
        messageTexture = NGUITools.AddChild<UITexture>(panel.gameObject);

        messageTexture.depth = 1;
        setTexture(messageTexture, tt, new Rect(0.0f, 0.125f, 0.5f, 0.223f), new Vector2(0.0f, -300.0f));

        yield return StartCoroutine(waitForClick());

        Destroy(panel.gameObject);
        generalCleanup();
        GuiCameraLayerMaskManager.Dump();
    }

    /// <summary>
    /// Runs when TutorialId is 6. It opens the username input and polls
    /// UnderTutorialProcessUsername until Settings is done, then sets TutorialId to 7. It shows a
    /// message until a click and turns the daily mission label back on.
    /// </summary>
    IEnumerator setUserName()
    {
        takeControl();

        MyPageInit myPageInit = FindObjectOfType<MyPageInit>();
        GameObject labelDM = myPageInit.transform.Find("Label_DailyMission").gameObject;
        labelDM.SetActive(false);

        Settings settings = Settings.Inst();
        settings.OpenUsernameInput();

        while (settings.UnderTutorialProcessUsername)
            yield return null;

        Common.userData.TutorialId = 7;

        UIPanel panel = addPanel();
        UITexture mask = NGUITools.AddChild<UITexture>(panel.gameObject);

        mask.mainTexture = Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_TTMASKMAKER19_02");
        prepareMask(mask);

        UITexture messageTexture = NGUITools.AddChild<UITexture>(panel.gameObject);
        setTexture(messageTexture, Resources.Load<Texture>("Sprites/Stage/Tutorial/cult_tutorial_18"), new Rect(0.5f, 0.781f, 0.5f, 0.223f), new Vector2(0.0f, 150.0f));
        messageTexture.depth = 1;

        yield return StartCoroutine(waitForClick());
        messageTexture.gameObject.SetActive(false);
        labelDM.SetActive(true);

        Destroy(panel.gameObject);
        generalCleanup();
    }

    /// <summary>
    /// Every mask this tutorial adds gets the same fixed 640 by 1136 size at 50% alpha.
    /// </summary>
    void prepareMask(UITexture mask)
    {
        mask.width = 640;
        mask.height = 1136;
        mask.alpha = 0.5f;
    }

    bool check_Formation()
    {
        return 5 == Common.userData.TutorialId;
    }

    bool check_SetUserName()
    {
        return 6 == Common.userData.TutorialId;
    }
}
