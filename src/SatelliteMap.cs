/*
 * Drives a region-select map. On wake it builds the camera zoom curves and sets up each region's
 * buttons and stats from RegionInfo. On start it waits for shared game data, then zooms out and
 * reveals the view, and a released region's button zooms in before changing to the stage-select
 * scene.
 */
using UnityEngine;
using System.Collections;

public class SatelliteMap : MonoBehaviour
{
    private Camera cam;
    private AnimationCurve curveIn;
    private AnimationCurve curveOut;

    void Awake()
    {
        cam = NGUITools.FindInParents<Camera>(transform);

        // Curve values are orthographic sizes: zooming in shrinks the size from 1.0 to about 0.909
        // over 0.6 s.
        curveIn = new AnimationCurve(
            new Keyframe(0f, 1.0f), new Keyframe(0.2f, 0.97087383f),
            new Keyframe(0.6f, 0.9090909f));

        // Zoom-out holds the zoomed-in size for 0.4 s, then returns to 1.0 by 0.8 s.
        curveOut = new AnimationCurve(
            new Keyframe(0f, 0.9090909f), new Keyframe(0.4f, 0.9090909f),
            new Keyframe(0.8f, 1.0f));

        curveIn.SmoothTangents(1, 0);

        var cbCharacter = new EventDelegate(EnterRegion);
        var cbSE = new EventDelegate(() => { SoundManager.Instance.PlaySE(15); });
        var itemNames = new string[] { "Clear", "Star" };
        var region = transform.Find("Regions");
        foreach (Transform t in region)
        {
            var name = t.name;
            var info = RegionInfo.Get(name);
            // Row 0 feeds the Clear labels and row 1 the Star labels, matching the order of
            // itemNames.
            var params_ = new int[,] { { info.StageCleared, info.StageTotal }, { info.StarCollected, info.StarTotal } };
            var buttonOn = t.Find("Button_On").GetComponent<UIButton>();
            var buttonOff = t.Find("Button_Off").GetComponent<UIButton>();
            buttonOn.isEnabled = info.Released;
            buttonOff.isEnabled = !info.Released;
            var info_ = t.Find("RegionInfo");
            info_.Find("Sprite_New").gameObject.SetActive(info.New);
            if (info.Released)
            {
                for (int i = 0; i < itemNames.Length; i++)
                {
                    var line = itemNames[i];
                        var obj = info_.Find(line);
                        var num = obj.Find("Label_Num").GetComponent<UILabel>();
                        var total = obj.Find("Label_Total").GetComponent<UILabel>();

                    num.text = params_[i, 0].ToString();
                    total.text = params_[i, 1].ToString();
                }
                buttonOn.onClick.Add(cbCharacter);
            }
            else
            {
                // Locked regions show an off sprite named from info.Name and only play a sound
                // when clicked; their stats rows are hidden.
                buttonOff.pressedSprite = buttonOff.hoverSprite = buttonOff.normalSprite = string.Format("cult_Name{0}Off", info.Name);
                buttonOff.tweenTarget.GetComponent<UIWidget>().MakePixelPerfect();
                buttonOff.onClick.Add(cbSE);
                foreach (var line in itemNames)
                {
                    info_.Find(line).gameObject.SetActive(false);
                }
            }
        }
    }

    IEnumerator Start()
    {
        // Polls once per frame until the shared instance exists and both master and user data
        // report ready.
        while (Common.instance == null || !Common.masterData.IsSetData || !Common.userData.IsInitialized)
        {
            yield return null;
        }
        SatelliteCam.Add(cam, curveOut);
        CamMask.Add(CamMask.Direction.In, 0.4f, 0.4f, true, true);
        if (Common.instance.sceneChanger.processing)
        {
            Common.instance.sceneChanger.finish();
        }
        // The heart recovery check starts 0.4 s later, after the zoom-out and mask have begun.
        StartCoroutine(new DelayedDelegate(0.4, () =>
        {
            var s = FindObjectOfType<StatusControllerNGUI>();
            StartCoroutine(s.CheckHeartRecoveredCoroutine());
        }));
    }

    public void EnterRegion()
    {
        SoundManager.Instance.PlaySE_INC();
        var info = RegionInfo.Get(UIButton.current.transform.parent.name);
        // The scene change runs from the zoom callback, so it starts only after the 0.6 s zoom-in
        // ends.
        SatelliteCam.Add(cam, curveIn,
            () =>
            {
                Common.instance.sceneChanger.start("StageSelect", true);
            });
        CamMask.Add(CamMask.Direction.Out, 0.2f, 0.4f, false, true);
    }
}
