/*
 * Slides two HUD warnings, one for kidnapping and one for item use before the turn, in and out on
 * notifications. Each On handler tweens its object to the shown position (index 0) and, when that
 * finishes, starts an endless ping-pong bob; Off tweens it to the hidden position (index 1).
 * Touching a warning sets its cancel flag, which no code here clears after Awake, so that warning
 * never shows again for this component's lifetime. Awake resets the flags and registers for six
 * notifications named after the handlers.
 */
using UnityEngine;

/// <summary>
/// HUDにある警告表示のスクリプト
/// </summary>
public class HUD_Alert : MonoBehaviour
{
    /// <summary>さらわれた時の警告用オブジェクト</summary>
    private GameObject kidnapObject;

    /// <summary>手番前アイテム使用時の警告用オブジェクト</summary>
    private GameObject turnObject;
    /// <summary>
    /// playing: the warning is shown or sliding in; cancel: the player dismissed it, blocking later
    /// On calls.
    /// </summary>
    private bool isPlaying_kidnap = false;
    private bool isCancel_kidnap = false;
    private bool isPlaying_turn = false;
    private bool isCancel_turn = false;

    //Vector3配列は0を使用中の位置で統一
    private Vector3[] kidnapPosition = { new Vector3(0.91f, 1.62f, -3.0f), new Vector3(0.91f, 2.34f, -3.0f) };
    /// <summary>
    /// Index 1 is where Off parks the warning.
    /// </summary>
    private Vector3[] turnPosition = { new Vector3(-0.45f, -2.31f, -3.0f), new Vector3(-0.45f, -3.0f, -3.0f) };
    
    void Awake()
    {
        kidnapObject = transform.FindChild("HUD_alert_kidnap").gameObject;

        turnObject = transform.FindChild("HUD_alert_turn").gameObject;

        isPlaying_turn = false;
        isCancel_turn = false;
        isPlaying_kidnap = false;
        isCancel_kidnap = false;



        NotificationCenter.DefaultCenter.AddObserver(this, "OnAlertKidnap_On");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnAlertKidnap_Off");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnTouchAlertKidnap");//キドちゃんさらわれた時の警告を触られたときに通知を受け取る

        NotificationCenter.DefaultCenter.AddObserver(this, "OnAlertTurn_On");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnAlertTurn_Off");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnTouchAlertTurn");//手番前アイテム使用時の警告を触られたときに通知を受け取る
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// キドちゃんがさらわれた時の警告表示開始(通知受取先)
    /// </summary>
    /// <param name="param">使わないので大丈夫</param>
    public void OnAlertKidnap_On(NotificationCenter.Notification param)
    {
        // Repeated On calls while shown do not restart the slide.
        if (isPlaying_kidnap || isCancel_kidnap) return;

        isPlaying_kidnap = true;
        // oncomplete calls MoveKidnapObject on this GameObject once the one-second slide-in ends.
        iTween.MoveTo(kidnapObject,iTween.Hash("time",1.0f,"position",kidnapPosition[0], "oncomplete", "MoveKidnapObject", "oncompletetarget", this.gameObject));
    }
    public void MoveKidnapObject()
    {
        // After 0.1 s, moves between the shown position and 0.28 above it, 1.2 s each way,
        // looping.
        iTween.MoveTo(
            kidnapObject, 
                iTween.Hash(
                    "delay", 0.1f, 
                    "time", 1.2f,
                    "position", kidnapPosition[0] + new Vector3(0.0f, 0.28f, 0.0f),
                    "looptype", iTween.LoopType.pingPong
                )
            );
    }
    /// <summary>
    /// キドちゃんがさらわれた時の警告表示終了(通知受取先)
    /// </summary>
    /// <param name="param">使わないので大丈夫</param>
    public void OnAlertKidnap_Off(NotificationCenter.Notification param)
    {
        // Off before any On does nothing, because playing is still false.
        if (isPlaying_kidnap)
        {
			isPlaying_kidnap = false;
            iTween.MoveTo(kidnapObject, iTween.Hash("time", 1.0f, "position", kidnapPosition[1]));
        }
    }
    /// <summary>
    /// キドちゃんがさらわれた時の警告表示終了(通知受取先)
    /// </summary>
    /// <param name="param">使わないので大丈夫</param>
    public void OnTouchAlertKidnap(NotificationCenter.Notification param)
    {
        // Setting playing first makes the Off call below run even if the warning was never shown;
        // Off then clears playing, and cancel stays set.
        isPlaying_kidnap = true;
        isCancel_kidnap = true;

        OnAlertKidnap_Off(null);
    }

    //*************************************************************************

    /// <summary>
    /// 手番前アイテム使用時の警告表示開始(通知受取先)
    /// </summary>
    /// <param name="param">使わないので大丈夫</param>
    public void OnAlertTurn_On(NotificationCenter.Notification param)
    {
        // Same guard as the kidnap warning: ignored while shown or after being dismissed.
        if (isPlaying_turn || isCancel_turn) return;

        isPlaying_turn = true;
        iTween.MoveTo(turnObject,iTween.Hash("time",1.0f,"position",turnPosition[0], "oncomplete", "MoveTurnObject", "oncompletetarget", this.gameObject));
    }
    public void MoveTurnObject()
    {
        // Bobs 0.28 below the shown position, the opposite direction to the kidnap warning.
        iTween.MoveTo(
            turnObject,
                iTween.Hash(
                    "delay", 0.1f,
                    "time", 1.2f,
                    "position", turnPosition[0] - new Vector3(0.0f, 0.28f, 0.0f),
                    "looptype", iTween.LoopType.pingPong
                )
            );
    }
    /// <summary>
    /// 手番前アイテム使用時の警告表示終了(通知受取先)
    /// </summary>
    /// <param name="param">使わないので大丈夫</param>
    public void OnAlertTurn_Off(NotificationCenter.Notification param)
    {
        if (isPlaying_turn)
        {
            isPlaying_turn = false;
            iTween.MoveTo(turnObject, iTween.Hash("time", 1.0f, "position", turnPosition[1]));
        }
    }
    /// <summary>
    /// 手番前アイテム使用時の警告表示終了(通知受取先)
    /// </summary>
    /// <param name="param">使わないので大丈夫</param>
    public void OnTouchAlertTurn(NotificationCenter.Notification param)
    {
        // Same dismissal sequence as OnTouchAlertKidnap, for the turn warning.
        isPlaying_turn = true;
        isCancel_turn = true;

        OnAlertTurn_Off(null);
    }
}
