using UnityEngine;

/// <summary>
/// Gates stage selection. RequestSelect accepts one stage at a time, turns off the pinch camera and
/// opens the popup for that id, and CancelSelect reverses this. Start finds the camera and popup
/// and then sets isReady, which map pins wait for before they touch cam.
/// </summary>
public class StageSelect_Main : MonoBehaviour {

    private bool IsSelected = false;

    private int CurrentStageId = 0;

    public int SelectedStage { get { return CurrentStageId; } }

    public PinchCamera cam;

    private StageSelect_Popup popup;

	// Use this for initialization
	void Start () {
        IsSelected = false;
        CurrentStageId = 0;
        cam = transform.FindChild("Select Camera").GetComponent<PinchCamera>();
        popup = GameObject.Find("SCN_StagePopup").GetComponent<StageSelect_Popup>();
        isReady = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// ステージ選択
    /// </summary>
    /// <returns></returns>
    public bool RequestSelect(int id)
    {
        // While a selection is open, every further request returns false, so a second tap cannot
        // replace the stage being shown.
        if (IsSelected == true)
            return false;

        IsSelected = true;

        CurrentStageId = id;

        if (cam)
        {
            cam.IsActive = false;
        }

        if (popup)
        {            
            popup.SetupStage(id);
            popup.IsActive = true;
        }
        return true;
    }

    public void CancelSelect()
    {
        if (IsSelected == false)
            return;

        IsSelected = false;
        if (cam)
        {
            cam.IsActive = true;
        }

        if (popup)
        {
            popup.IsActive = false;
        }
    }

    public bool isReady = false;
}
