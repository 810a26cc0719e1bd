/*
 * The state shown at stage start. For stage 1 and below, it hides the splash and goes straight to
 * Idle. For later stages, it shows the splash under a shadow and slides it in, then waits until
 * OnPressButton sets the flag before sliding out to Idle. Exit runs when the state is left: it
 * sets the GameReady phase, shows the Ready text, plays the start voice, sets up the result and
 * closes the shadow.
 */
using UnityEngine;

public class StageScene_Splash : Singleton, IState<StageScene>
{
	private StageSplash splash;
	private GameObject mask;
	private PhaseText phaseText;
	private bool isPressButton = false;

	public void Enter(StageScene scene)
	{
		this.isPressButton = false;

		// The lookups are cached because GameObject.Find returns only active objects, and the
		// splash and mask are deactivated later.
		if(mask == null){
			this.mask = GameObject.Find("Mask");
		}

		if (this.mask.activeSelf) {
			this.mask.SetActive (false);
		}

		if(splash == null){
			this.splash = GameObject.Find("SCN_Splash").GetComponent<StageSplash>();
		}

		// A stage number of 1 or below skips the splash entirely.
		if (scene.StageNumber <= 1) {

			this.mask.SetActive (false); 
			this.splash.gameObject.SetActive(false);
			scene.FSM.ChangeState (Singleton.Instance<StageScene_Idle> ());
		} else {
			Shadow.Show(splash.gameObject);
			this.splash.gameObject.SetActive(true);
			this.splash.Setup();
			this.splash.SlideIn();
		}
	}

	public void Execute(StageScene scene)
	{		
		if(this.isPressButton){
			this.splash.SlideOut();
			this.splash.gameObject.SetActive(false);
			scene.FSM.ChangeState (Singleton.Instance<StageScene_Idle> ());
			this.isPressButton = false;
		}
	}

	public void Exit(StageScene scene)
	{
		scene.phase = StageScene.Phase.GameReady;
		this.phaseText = scene.phaseText;
		this.phaseText.gameObject.SetActive(true);
		this.phaseText.SetSprite(PhaseText.SpriteIds.Id_Ready);
		SoundManager.Instance.PlayVoice(35, 1); // スタート
		scene.Result.Setup();

		Shadow.Close();
	}
	
	public bool OnMessage(StageScene entity, Telegram telegram)
	{
		return true;
	}

	public void OnPressButton()
	{
		this.isPressButton = true;
	}
}
