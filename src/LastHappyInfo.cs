/*
 * Drives the last-happy bonus panel: Awake resolves the evolution and speed bonus bases and their
 * labels by child name and hooks the Next button, and Next moves the stage into its result phase,
 * shows the result and hides this panel. The public counters are zeroed on Start and again by
 * Setup.
 */
using UnityEngine;

public class LastHappyInfo : MonoBehaviour
{
    private StageScene entity;
    public int phase = 0;
    public int speedscore = 0;
    public int speedrank = 0;
    public int evoscore = 0;
    public int evocnt = 0;
    
    public GameObject base001Obj = null;
    public GameObject base002Obj = null;
    public UILabel score001Text = null;
    public UILabel score002Text = null;
    public UILabel spdturnText = null;
    public UILabel spdbonusText = null;
    
    void Awake(){
        // Requires a scene object named Scene that carries StageScene.
        entity = GameObject.Find("Scene").GetComponent<StageScene>();
        
        base001Obj = transform.FindChild("LH_evobase").gameObject;
        base002Obj = transform.FindChild("LH_spdbase").gameObject;
        score001Text = base001Obj.transform.FindChild("Label_Bonus").GetComponent<UILabel>();
        score002Text = base002Obj.transform.FindChild("Label_Bonus").GetComponent<UILabel>();
        spdturnText = base002Obj.transform.Find("Label_Turn").GetComponent<UILabel>();
        spdbonusText = base002Obj.transform.Find("Label_TurnBonus").GetComponent<UILabel>();
        
        var nextButton = transform.Find("Button_Next").gameObject.GetComponent<UIButton>();
        // NGUI invokes Next by name on this component when the button is clicked.
        nextButton.onClick.Add(new EventDelegate(this, "Next"));
    }
    // Use this for initialization
    void Start()
    {
        phase = 0;
        speedscore = 0;
        speedrank = 0;
        evoscore = 0;
        evocnt = 0;
    }
    public void Setup()
    {
        phase = 0;
        speedscore = 0;
        speedrank = 0;
        evoscore = 0;
        evocnt = 0;
    }
    public void Next()
    {
        // The phase is set before the FSM switches to idle; the result is then shown, its stars
        // played and the status object enabled.
        entity.phase = StageScene.Phase.GameResult;
        entity.FSM.ChangeState(Singleton.Instance<StageScene_Idle>());
        entity.Result.Show();
        entity.Result.PlayStar();
        entity.statusL1.SetActive(true);
        entity.LastHappy.gameObject.SetActive(false);
    }
}
