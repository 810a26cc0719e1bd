/*
 * Fades a mask panel on the GUI camera in or out. Add puts the CamMask prefab under the camera for
 * layer GuiOnTop, or under the GUI camera if there is none, clamps the timing values, and calls
 * Run unless auto is false. run sets the starting alpha, waits for the delay, and tweens the panel
 * alpha. When suicidal is set, it destroys the mask once the tween finishes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Cam Mask
/// カメラマスク
/// </summary>
public class CamMask : MonoBehaviour
{
    /// <summary>
    /// 方向
    /// </summary>
    public enum Direction {
        In = 0,
        Out = 1
    }

    private Direction dir;
    private UIPanel panel;
    private float delay;
    private float duration;
    private bool suicidal;

    /// <summary>
    /// Add 
    /// </summary>
    /// <param name="dir">方向</param>
    /// <param name="delay">ディレイ、0以上必須</param>
    /// <param name="duration">継続時間、0以上必須</param>
    /// <param name="suicidal">終了時削除フラグ</param>
    /// <param name="auto">Trueで自動実行</param>
    public static CamMask Add (Direction dir, float delay, float duration, bool suicidal = false, bool auto = true)
    {
        Camera gui = NGUITools.FindCameraForLayer (LayerMask.NameToLayer ("GuiOnTop"))
            ?? NGUITools.FindCameraForLayer (LayerMask.NameToLayer ("GUI"));
        CamMask cm = NGUITools.AddChild (gui.gameObject,
                         Resources.Load<GameObject> ("Prefabs/UI/CamMask")).GetComponent<CamMask> ();
        cm.panel = cm.gameObject.GetComponent<UIPanel> ();
        cm.dir = dir;
        // A negative delay becomes 0, which skips the wait in run.
        cm.delay = Mathf.Clamp (delay, 0, float.MaxValue);
        // Clamping to float.Epsilon keeps a zero or negative duration positive for the tween.
        cm.duration = Mathf.Clamp (duration, float.Epsilon, float.MaxValue);
        cm.suicidal = suicidal;
        if (auto) {
            cm.Run ();
        }
        return cm;
    }

    /// <summary>
    /// コルーチンで実行
    /// </summary>
    public void Run ()
    {
        StartCoroutine (run ());
    }

    private IEnumerator run ()
    {
        // In starts opaque (1) and fades to 0; Out starts at 0 and fades to 1.
        panel.alpha = (dir == Direction.In) ? 1 : 0;
        if (delay > float.Epsilon) {
            yield return new WaitForSeconds (delay);
        }
        TweenAlpha ta = TweenAlpha.Begin (this.gameObject, duration, dir == Direction.Out ? 1 : 0);
        if (suicidal) {
            ta.onFinished.Add (new EventDelegate (() => {
                DestroyImmediate (this.gameObject); }));
        }
    }
}
