/*
 * Moves a user's data onto this device from a takeover code, through three panels. Show takes an
 * event layer and opens the input panel. OK checks the code with the server and, on success, fills
 * the confirm panel with the account found. Yes performs the takeover, reloads user data and opens
 * the success panel. Show pushes an event layer id, and both the close button and the success OK
 * pop one, so the pushes and pops must stay paired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeviceChange : WindowCluster
{
    static DeviceChange()
    {
        UniversalConstants.PrefabIndex[typeof(DeviceChange)] = "Prefabs/UI/DeviceChange";
    }

    public static DeviceChange Inst()
    {
        return WindowCluster.Get<DeviceChange>();
    }

    private void Awake()
    {
        Transform t = transform;
        // The panels are switched by hiding one and showing the next.
        main        = new Window(this, t.Find("Input"));
        confirm     = new Window(this, t.Find("Confirm"));
        success     = new Window(this, t.Find("Success"));

        t = main.Transform;
        input = t.Find("Input_Code").GetComponent<UIInput>();
        UIButton okBtn = t.Find("Button_OK").GetComponent<UIButton>();
        UIButton closeBtn = t.Find("Button_Close").GetComponent<UIButton>();

        okBtn.onClick.Add(new EventDelegate(MainOK));
        closeBtn.onClick.Add(new EventDelegate(() => {
            main.Hide();
            GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
        }));

        t = confirm.Transform;
        UIButton yesBtn = t.Find("Button_Yes").GetComponent<UIButton>();
        UIButton noBtn = t.Find("Button_No").GetComponent<UIButton>();

        yesBtn.onClick.Add(new EventDelegate(ConfirmYes));
        // No goes back from the confirm panel to the input panel without a server call.
        addWindowTransfer(noBtn, confirm, main);

        t = success.Transform;
        UIButton sOkBtn = t.Find("Button_OK").GetComponent<UIButton>();
        sOkBtn.onClick.Add(new EventDelegate(SuccessOk));
    }

    public void Show()
    {
        eventLayerStackIdStack.Push(GuiCameraLayerMaskManager.SetEventLayerMask(main.GameObject));
        main.Show();
    }

    public void MainOK()
    {
        StartCoroutine(mainOkCommu());
    }

    private IEnumerator mainOkCommu()
    {
        // Codes shorter than 16 characters are ignored with no server call and no message.
        if (input.value.Length < 16)
        {
            yield break;
        }

        int checkTakeoverCodeConnectID = Common.instance.gameAPI.CheckTakeoverCode(input.value);

        // Polls each frame until the API is no longer loading, then reads the result by its
        // connection id.
        while (Common.instance.gameAPI.IsLoading)
        {
            yield return 0;
        }

        GameAPIResult.ResultCode rc = Common.instance.gameAPI.PopResultCode(checkTakeoverCodeConnectID);

        if (rc != GameAPIResult.ResultCode.OK)
        {
            // For errors other than UNKNOWN and TIME_OUT, a user friend record is still popped and
            // discarded.
            if (rc != GameAPIResult.ResultCode.UNKNOWN && rc != GameAPIResult.ResultCode.TIME_OUT)
            {
                Common.userData.PopUserFriend();
            }

            yield break;
        }

        UserFriend userFriend = Common.userData.PopUserFriend();
        // The confirm panel is filled with the popped friend's details before it is shown.
        userFriend.FillForm(confirm.Transform);
        main.Hide();
        confirm.Show();
    }

    public void ConfirmYes()
    {
        StartCoroutine(confirmYesCommu());
    }

    private IEnumerator confirmYesCommu()
    {
        // Reuses the code still held in the input field, so the field must not change between the
        // check and this call.
        int connectID = Common.instance.gameAPI.TakeoverUserData(input.value);

        while (Common.instance.gameAPI.IsLoading)
        {
            yield return 0;
        }

        if (Common.instance.gameAPI.PopResultCode(connectID) != GameAPIResult.ResultCode.OK)
        {
            yield break;
        }

        // Reloads user data from the server; completion is detected by polling the same loading
        // flag.
        StartCoroutine(Common.instance.GetServerUserData());

        while (Common.instance.gameAPI.IsLoading)
        {
            yield return 0;
        }

        Common.userData.IsInitialLaunch = false;

        // The national map is unlocked when any cleared stage has an id above 25. For example, a
        // cleared stage 26 unlocks it, while cleared stages up to 25 alone leave it locked. The
        // flag is then saved with the app data.
        UserStage us = Common.userData.UserStageList.Find(s => { return s.stageId > 25 && s.isClear; });
        Common.instance.appData.NationalMapUnLocked = !(us == null);
        Common.instance.SaveAppData();
        confirm.Hide();
        success.Show();
    }

    public void SuccessOk()
    {
        success.Hide();
        // Pops the layer pushed in Show, then lets the title scene continue if one is present.
        GuiCameraLayerMaskManager.DrawOut(eventLayerStackIdStack.Pop());
        Title title = FindObjectOfType<Title>();

        if (title != null)
        {
            title.Tail();
        }
    }

    private Window main;
    private Window confirm;
    private Window success;
    private UIInput input;
}
