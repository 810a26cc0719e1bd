/*
 * Spins a roulette wheel sprite through timed phases and stops it on a chosen slot. Setup supplies
 * the owner and the target slot, and EnterStart begins an exponential speed-up. Update then
 * advances one phase per frame: it holds top speed for a random time, then EnterEnd plans a
 * quadratic slow-down over a set angle, followed by an evenly slowing finish and a cool-off. After
 * the cool-off the owner's Tail is called and the component removes itself. Every rotation goes
 * through spin, which keeps the total angle and signals the pin as slot boundaries pass.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class RouletteSpinner : MonoBehaviour
{
    #region members

    private enum Phase { Standby, Start, Hold, End, Finish, CoolOff }

    // 定数
    private const int ITEM_TYPE_NUM = 8;
    /// <summary>
    /// Each of the 8 slots spans 45 degrees.
    /// </summary>
    private const int ITEM_INTERVAL = 360 / ITEM_TYPE_NUM;
    /// <summary>
    /// Top speed in degrees per second: 45 * 40 / 3 = 600.
    /// </summary>
    private const float OMEGA           = ITEM_INTERVAL * 40.0f / 3.0f;
    private const float a               = 1; // 加速度
    private const double ACCE_TIME      = 0.5; // 加速(回転数増加)にかける時間(秒)
    private const float HOLD_TIME_MINIMUM = 0.2f; // 最低保持時間(秒)
    private const float HOLD_TIME_ESCL    = 0.3f; // ランダム調整でかける時間の幅(秒)
    private const int DECE_ROUNDS = 3; // 逓減で回転させる周回数
    private const float COOL_OFF_TIME = 0.7f; // 停止後次の処理へ行くまでの待ち時間
    private const float MINIMUM_CRUSH_INTERVAL = 0.075f; // 回転ピンを鳴らす最低回転周期
    /// <summary>
    /// 45 / 9 = 5 degrees on either side of a slot boundary.
    /// </summary>
    private const float MINIMUM_CRUSH_DISTANCE = ITEM_INTERVAL * 1.0f / 9.0f; // ピンが近いと判定する距離
    private const float FINISH_THRESHOLD   = 5.0f; // ピンの間隔制御に入る速度
    private const float FINISH_LENGTH      = 0.5f; // ピンの間隔制御にかける秒数
    private const float FREEZE_THRESHOLD  = 0.03f; // 停止する速度

    private Roulette master = null;
    private RoulettePin pin = null;

    // 速度
    private float omega = 0;

    /// <summary>
    /// Starts as Standby, so Update does nothing until EnterStart is called.
    /// </summary>
    private Phase phase = 0;

    // 停止物理系
    private Func<float, float> alpha = null; // 加速度(時刻による分布)
    private double acce_coef = 0; // 加速の分布の係数
    /// <summary>
    /// Total rotation in degrees; spin only subtracts, so it grows more negative as the wheel
    /// turns.
    /// </summary>
    private float theta = 0; // 角度
    private float gamma = 0; // 減速の開始された位置
    private float phi = 0;   // 減速の原因となって行われた回転の角度
    private const double DECE_BASE = 0.1;
    private float t = 0; // 経過時間
    private float holdTime = 0; // 最高速度の保持時間
    private float finishStep = 0; // ピンの制御で減算していく速度(等減速運動)
    /// <summary>
    /// Starts at -1, so the first pin signal needs theta at or below -23.
    /// </summary>
    private float lastCrushPos = -1; // 最後にピンを呼び出した場所

    private int target = 0;

    private double dece_coef = 0;

    // 減速の二次関数の係数
    private double dece_coef_a = 0;
    private double dece_coef_b = 0;

    #endregion

    #region Unity method

    /// <summary>
    /// 停まる位置を知る場合にセットアップする
    /// </summary>
    /// <param name="target">停止位置（0〜7）</param>
    public void Setup(Roulette master, int target)
    {
        this.master = master;
        // The pin is a sibling named Sprite_Pin; Setup must run before the first spin, which calls
        // the pin, and before cool-off ends, which calls master.
        this.pin = transform.parent.Find("Sprite_Pin").GetComponent<RoulettePin>();
        this.target = target;
    }

    public void EnterStart()
    {
        // With acceleration acce_coef * e^t, the speed gained from 0 to ACCE_TIME is acce_coef *
        // (e^0.5 - 1). The coefficient below, about 600 / 0.6487 ≈ 925, therefore makes that gain
        // exactly OMEGA when starting from zero speed.
        this.t = 0;

        // 経過時間から算出される速度がOMEGAに指数的に近づくよう加速度を調整する
        this.acce_coef = (OMEGA) / (Math.Pow(Math.E, ACCE_TIME) - 1);

        this.alpha = accelerate;

        this.phase = Phase.Start;
    }

    // 減速を開始する
    public void EnterEnd()
    {
        // random.nextFloatを利用した場合、GC.Allocで41程度allocするため回避して時刻で代用
        float adjust = (DateTime.Now.Millisecond % 2 == 1 ? 0.9f : HOLD_TIME_MINIMUM); // 0から引いていき丁度現在位置周辺で停止する
        // phi is the angle the slow-down must cover: three full turns (1080), plus theta % 360,
        // which is zero or negative, plus the slots from the target onward with a 0.9 or 0.2 slot
        // offset picked by millisecond parity. Example: target 2, adjust 0.2, theta % 360 = -100
        // gives 1080 - 100 + 45 * 6.2 = 1259.
        this.phi = ITEM_INTERVAL * ITEM_TYPE_NUM * DECE_ROUNDS + this.theta % 360 + ITEM_INTERVAL * ((ITEM_TYPE_NUM - this.target + adjust));
        // With speed omega0 + b t + a t^2, these coefficients make b^2 = 4 a omega0. Speed
        // therefore falls to zero with zero slope at t = 3 phi / omega0, and the angle covered by
        // then is exactly phi; from 600 deg/s with phi 1259 that takes about 6.3 s.
        this.dece_coef_a = Math.Pow(omega, 3) / (9 * phi * phi);
        this.dece_coef_b = -(2 * omega * omega) / (3 * phi);
        this.t = 0;
        // gamma records where the slow-down began, so the Finish phase can work out how much of
        // phi is left.
        this.gamma = theta;
        this.alpha = decelerate;
        this.phase = Phase.End;
    }

    // Update is called once per frame
    void Update()
    {
        if (this.phase == Phase.Standby) return;

        var delta = Time.deltaTime;

        // 加速
        if (this.phase == Phase.Start)
        {
            // 加速度に経過時間を適用し、現フレームである110秒時の数値として区分求積法で積分する
            double alpha            = acce_coef * Math.Pow(Math.E, t);
            // Integrates the exponential acceleration exactly over the frame: the speed gain is
            // alpha * (e^delta - 1), and the extra angle beyond omega * delta is alpha * (e^delta
            // - 1 - delta).
            double alpha_calculated = alpha * (Math.Pow(Math.E, delta) - 1.0 - delta);
            // The frame's angle is built from the speed before this frame's gain, so it must be
            // computed before omega is updated below.
            double delta_omega      = alpha_calculated + delta * omega;

            // 実施した速度増加分時
            this.omega += Convert.ToSingle(alpha * (Math.Pow(Math.E, delta) - 1.0));

            this.t += delta;

            // 例 速度増加前回転数:100, 増加分回転数10
            // 区分求積法による加算を行ったため、加速する前の回転数と(1f回分での加速度)の掛け算値が回転数として求められる。
            // 実際の回転速度としては前フレームで100回転、現フレームで100.1回転するので、それに合わせた値が
            // 加速による増加で先述の区分求積法で補った値になる。
            spin(Convert.ToSingle(delta_omega));

            // The frame that crosses OMEGA has already spun with its overshoot; speed is then
            // clamped and a hold of 0.2 to 0.5 seconds is drawn.
            if (this.omega >= OMEGA) {
                this.omega = OMEGA;
                this.t = 0;
                this.holdTime = HOLD_TIME_MINIMUM + UnityEngine.Random.Range(0.0f, HOLD_TIME_ESCL);
                this.phase = Phase.Hold;
                return;
            }
        }
        else if (this.phase == Phase.Hold)
        {
            this.t += delta;
            spin(this.omega * delta);
            // When the hold runs out, EnterEnd plans the stop from the current angle and speed.
            if (this.t >= this.holdTime)
            {
                EnterEnd();
                return;
            }
        }
        else if (this.phase == Phase.End)
        {
            // Exact integral of the quadratic speed over the frame: omega * delta + (b + 2 a t) *
            // delta^2 / 2 + a * delta^3 / 3.
            double alpha_calculated = delta * (delta * (this.dece_coef_a * (delta / 3.0f + t) + this.dece_coef_b / 2.0) + this.omega);
            // Exact speed change from t to t + delta; both values use the speed from before this
            // frame, so the order of these lines matters.
            double delta_omega = delta * (this.dece_coef_a * (t * 2 + delta) + this.dece_coef_b);
            this.omega += Convert.ToSingle(delta_omega);

            this.t += Time.deltaTime;

            spin(Convert.ToSingle(alpha_calculated));

            // Below 5 deg/s the quadratic curve hands over. phi shrinks by the angle turned since
            // gamma (gamma - theta is positive), and finishStep becomes -2 phi / 0.25 = -8 phi
            // deg/s^2, so 2 degrees left gives -16.
            if (this.omega <= FINISH_THRESHOLD) {
                this.t = 0;
                this.phi = this.phi - (this.gamma - theta);
                this.gamma = theta;
                this.finishStep = -(2 * phi) / (FINISH_LENGTH * FINISH_LENGTH); // y = at * tから、t超の間にその超えた角度の最後が過ぎるように
                this.phase = Phase.Finish;
                return;
            }
        }
        else if (this.phase == Phase.Finish)
        {
            this.t += Time.deltaTime;

            this.omega += this.finishStep * Time.deltaTime;

            // At 0.03 deg/s or less the speed snaps to zero, the cool-off clock restarts and a
            // sound effect plays; no spin happens on that frame.
            if (this.omega <= FREEZE_THRESHOLD)
            {
                this.omega = 0f;
                this.t = 0;
                this.phase = Phase.CoolOff;
                SoundManager.Instance.PlaySE(9);
                return;
            }

            spin(Time.deltaTime);
        }
        else if (this.phase == Phase.CoolOff)
        {
            this.t += Time.deltaTime;
            // After 0.7 seconds the owner is told through Tail, and only this component is
            // destroyed, so the wheel object stays.
            if (this.t >= COOL_OFF_TIME)
            {
                master.Tail();
                Destroy(this);
            }
        }
    }

    #endregion

    // 時刻(発車から秒数)を加速度に変換
    // 加速度に経過時間を適用し、現フレームである110秒時の数値として区分求積法で積分する
    float accelerate(float time)
    {
        float v = Convert.ToSingle(acce_coef * Math.Pow(Math.E, time));

        return v;
    }

    // 定数倍量超
    float decelerateTranscendental(float time)
    {
        return Convert.ToSingle(this.dece_coef * Math.Pow(DECE_BASE, time));
    }

    // 2次
    float decelerate(float time)
    {
        // Time derivative of the planned speed omega0 + b t + a t^2.
        return Convert.ToSingle(2 * this.dece_coef_a * time + this.dece_coef_b);
    }

    void spin(float delta) {
        transform.Rotate(0, 0, -delta, Space.Self);
        this.theta -= delta;
        // theta is negative, so theta % 45 lies in (-45, 0] and mod in (0, 45]. Folding values
        // over 22 gives the distance to the nearest slot boundary. Example: theta -47 gives -2 +
        // 45 = 43, folded to 2, which is inside the 5 degree range.
        var mod = (this.theta % ITEM_INTERVAL) + ITEM_INTERVAL;
        if (mod > ITEM_INTERVAL / 2) mod = ITEM_INTERVAL - mod;
        // Requiring at least 22 degrees of turn since the last signal stops one boundary from
        // firing on several consecutive frames.
        if (mod <= MINIMUM_CRUSH_DISTANCE && lastCrushPos - theta >= ITEM_INTERVAL / 2)
        {
            lastCrushPos = theta;
            pin.Crush(omega);
        }
    }
}
