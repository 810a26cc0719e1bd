/*
 * Counts down on a label to the next heart recovery. A master ticker lowers its time each frame;
 * at zero it shows FULL, asks the server to recover a heart, then restarts for the next one. A
 * slave ticker only copies a master's text each physics step, and shuts down once the master is
 * gone. When a master is disabled with time left and life not full, it leaves an
 * ExtraLifeNightwatch behind. That watcher refreshes the life display the next time the object is
 * enabled.
 */
using UnityEngine;

public class ExtraLifeNightwatch : MonoBehaviour
{
    void OnEnable()
    {
        ExtraLifeTicker elt;

        if ((elt = gameObject.GetComponent<ExtraLifeTicker>()) != null)
        {
            Destroy(elt);
        }

        // Finds the status controller among the parents, rechecks recovery and redraws life, then
        // removes itself so this runs once.
        StatusControllerNGUI status = NGUITools.FindInParents<StatusControllerNGUI>(gameObject);
        status.CheckHeartRecovered();
        status.UpdateLife();
        Destroy(this);
    }
}

public class ExtraLifeTicker : MonoBehaviour
{
    void Awake()
    {
        label = gameObject.GetComponent<UILabel>();
    }

    public string Text
    {
        get
        {
            return label.text;
        }
    }

    public void Set()
    {
        System.DateTime recoverAt = TimeZone.ConvertToLocalTime(Common.userData.LifeRecoverAt);
        System.TimeSpan diff      = recoverAt.Subtract(System.DateTime.Now);
        // recoverAt is treated as the time all hearts are back, and 20 minutes are taken off for
        // each missing heart after the next one. For example, LifeMax 5, Life 2 and recoverAt 65
        // minutes away give 65 - 40 = 25 minutes.
        diff = diff.Subtract(System.TimeSpan.FromMinutes(20 * (Common.userData.LifeMax - Common.userData.Life - 1)));
        time = System.Convert.ToSingle(diff.TotalSeconds);
        set = true;
    }

    public void Set(float seconds)
    {
        time = seconds;
        set = true;
    }

    public void Set(ExtraLifeTicker master)
    {
        this.master = master;
        // A slave never counts down itself; FixedUpdate mirrors the master instead.
        this.isSlave = true;
        set = true;
    }

    void Update()
    {
        // Nothing happens before a Set call, or while a recovery request is running.
        if (isSlave || busy || !set)
        {
            return;
        }
        
        time -= Time.deltaTime;

        if (time > 0)
        {
            System.TimeSpan disp = System.TimeSpan.FromSeconds((double)time);
            // Shows only minutes and seconds, e.g. 125 s as 02:05; whole hours are dropped.
            label.text = disp.Minutes.ToString("D2") + ":" + disp.Seconds.ToString("D2");
        }
        else
        {
            label.text = "FULL";
            // busy halts the countdown until Recover finishes.
            busy = true;
            cRecover = StartCoroutine(Recover());
        }
    }

    void FixedUpdate()
    {
        if (!isSlave)
        {
            return;
        }

        // A destroyed master compares equal to null. The slave then shows FULL, disables the
        // sibling Button_Consume and removes itself.
        if (master != null)
        {
            label.text = master.Text;
        }
        else
        {
            label.text = "FULL";
            UIButton btn = transform.parent.Find("Button_Consume").GetComponent<UIButton>();
            if (btn)
            {
                btn.isEnabled = false;
            }
            Destroy(this);
        }
    }

    void OnDisable()
    {
        if (!isSlave)
        {
            // Time left with life below max means a recovery is still pending, so a watcher is
            // added to refresh the display when the object is enabled again.
            if (time >= 0 && Common.userData.Life != Common.userData.LifeMax)
            {
                gameObject.AddComponent<ExtraLifeNightwatch>();
            }
        }

        // Every disabled ticker removes itself, whether slave or master.
        Destroy(this);
    }

    public void End()
    {
        busy = true;
        label.text = "FULL";
        Destroy(this);
    }

    private void fakeRecover()
    {
        Common.userData.Life++;

        if (Common.userData.Life >= Common.userData.LifeMax)
        {
            Common.userData.Life = Common.userData.LifeMax;
            Common.userData.IsLifeAllRecover = true;
        }

        StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();

        if (status)
        {
            if (gameObject.activeInHierarchy)
            {
                status.UpdateLifeWithEffect();
            }
            else
            {
                status.UpdateLife();
            }
        }

        if (Common.userData.IsLifeAllRecover)
        {
            Destroy(this);
        }

        Set();
    }

    private System.Collections.IEnumerator Recover()
    {
        int recoverConnectID = Common.instance.gameAPI.RecoveryHeart();

        while (Common.instance.gameAPI.IsLoading)
        {
            yield return 0;
        }

        if (Common.instance.gameAPI.PopResultCode(recoverConnectID) != GameAPIResult.ResultCode.OK)
        {
            yield break;
        }

        StatusControllerNGUI status = FindObjectOfType<StatusControllerNGUI>();

        if (status)
        {
            if (gameObject.activeInHierarchy)
            {
                status.UpdateLifeWithEffect();
            }
            else
            {
                status.UpdateLife();
            }
        }

        // Stops once life is full; otherwise the countdown is reset for the next heart and
        // counting resumes.
        if (Common.userData.IsLifeAllRecover || Common.userData.Life == Common.userData.LifeMax)
        {
            Destroy(this);
        }

        Set();
        busy = false;
    }

    public ExtraLifeTicker()
    {
    }

    UILabel label;
    float time;
    ExtraLifeTicker master;
    bool isSlave;
    object cRecover;
    bool set;
    bool busy;
}
