/*
 * Shows a non-negative value as a number label plus a bar whose base moves down as it grows.
 * Setting Number clamps it at zero, writes the text, maps it to a length capped at MAXLENGTH, and
 * tweens the extension's y scale and the base's local y together over MOVETIME. Awake finds the
 * child objects and shows zero.
 */
using UnityEngine;

/// <summary>
/// 敵別のゲージ表示
/// </summary>
public class EnemyGauge : MonoBehaviour
{
    /// <summary>
    /// ゲージの1を管理するクラス
    /// </summary>
    public class ControlGauge
    {
        /// <summary>ゲージ1つ分のゲームオブジェクト</summary>
        public GameObject gobj;
        /// <summary>ゲージ1つ分の識別id</summary>
        public int id;
        /// <summary>ゲージ1つ分の動作用フラグ</summary>
        public int mode;
        /// <summary>ゲージ1つ分のフェード用</summary>
        public float fadeRate;
    }

    /*大目線*/
    private GameObject gobjRoot10;
    //ルートゲージ1つ分x10の正面切り替え用

    /*小目線*/
    private GameObject gobjRoot00;
    //ルートゲージ1つ分x10の正面切り替え用

    //メモリの高さ誤差設定
    private float gobjRoot00_ofsy;

    /*大目線*/
    private System.Collections.Generic.IList<ControlGauge> innerList10;
    //100ずつのゲージ10個分

    /*小目線*/
    private System.Collections.Generic.IList<ControlGauge> innerList00;
    //10ずつのゲージ10個分

    //数値表示を後から追加
    private TextMesh textMesh;
    private GameObject baseObject;
    private GameObject extension;
    private float currentLength;
    private int number;

    public float MAXLENGTH = 400;
    public float MAXNUMBER = 120f;
    public float MOVETIME = 0.1f;

    public int Number {
        get { return number; }
        set {
            number = value;
            if (number < 0)
            {
                number = 0;
            }
            textMesh.text = number.ToString();
            // With the defaults 400 and 120, Number 60 gives length 200, extension y scale 200/30
            // ≈ 6.67 and base y −2 + 0.06 = −1.94; any Number of 120 or more caps at 400.
            currentLength = number * (MAXLENGTH / MAXNUMBER);
            if(currentLength > MAXLENGTH)
            {
                currentLength = MAXLENGTH;
            }
            iTween.ScaleTo(extension, iTween.Hash("time", MOVETIME, "y", (currentLength / 30)));
            iTween.MoveTo(
                baseObject, 
                iTween.Hash(
                    "time", MOVETIME,
                    "y",-(currentLength / 100)+0.06f,
                    "islocal",true
                ));
        }
    }

    void Awake()
    {
        textMesh = transform.FindChild("base/number").GetComponent<TextMesh>();
        baseObject = transform.FindChild("base").gameObject;
        extension = transform.FindChild("extension").gameObject;
        // Goes through the Number setter, which writes textMesh and tweens both children, so the
        // lookups above must come first.
        SetEnemyGauge(0);
    }
    void Start()
    {
    }

    void Update()
    {
    }

    public void SetEnemyGauge(int n)
    {
        Number = n;
    }
}
