/*
 * Shows the current daily mission in a single window. The static constructor registers its prefab
 * path and Open spawns it. Start makes sure mission data is loaded before it fills the text and
 * figure, and the OK button closes the window.
 */
using System.Collections;
using UnityEngine;

public class DailyMissionView : WindowSingular
{
    static DailyMissionView()
    {
        // This runs before the type is first used, so the path is registered by the time Open asks
        // the spawner for this prefab.
        UniversalConstants.PrefabIndex[typeof(DailyMissionView)] = "Prefabs/UI/DailyMissionView";
    }

    public static DailyMissionView Open()
    {
        return SubjectiveSpawn.Open<DailyMissionView>();
    }

    private void Awake()
    {
        setWindow();

        UIButton okBtn = transform.Find("Button_OK").GetComponent<UIButton>();
        okBtn.onClick.Add(new EventDelegate(() => {
            // Releases this window's event layer before closing.
            GuiCameraLayerMaskManager.DrawOut(eventLayerStackId);
            close();
        }));
    }

    private IEnumerator Start()
    {
        // When mission data is stale, it is fetched first, and the my-page mission text is
        // refreshed if that page is in the scene; otherwise the window fills straight from cached
        // user data.
        if (!DailyMissionUpdater.Inst.ValidData)
        {
            yield return StartCoroutine(DailyMissionUpdater.Inst.UpdateMission());

            MyPageInit myPageInit = FindObjectOfType<MyPageInit>();

            if (myPageInit != null)
            {
                myPageInit.UpdateDailyMissionText();
            }
        }

        UserDailyMission udm = Common.userData.UserDailyMission;
        string content = udm.Content;
        Transform t = transform;
        UILabel dContent = t.Find("Label_Content").GetComponent<UILabel>();
        UITexture fig = t.Find("Texture_Figure").GetComponent<UITexture>();
        dContent.text = content;
        fig.mainTexture = Resources.Load<Texture>(UniversalConstants.GetDailyMissionFigure(udm.missionType));
        // This is called last, after the labels are filled, which can be after a network wait.
        base.Start();
    }
}
