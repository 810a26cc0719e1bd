/*
 * Shows one of eight wave pop-up children together with a balloon, plays a matching voice, and
 * destroys its own object after fading out. Start picks the child and the voice from type. Update
 * counts frames: the first Update shows both objects, they stay up for 90 more Updates, then
 * delete_start fades them out and delete_finish destroys the object.
 */
using UnityEngine;

public class WaveDisp : MonoBehaviour {
	int actTimer_;
	int wakeTimer_;
	public int type = 0;
	public GameObject	cobj;
	public GameObject	cobj_balloon;
	int voiceID;

	private void Awake()
	{

	}

	// Use this for initialization
	void Start () {
		string[] name = {"POP_wave00","POP_wave01","POP_wave02","POP_wave03","POP_wave04","POP_wave05","POP_wave06","POP_wave07"};
		int _type;
		_type = type;
		// type is clamped to 0..7 so it can index the name table; for example, 9 picks POP_wave07.
		if(_type <=0) _type = 0;
		if(_type >7) _type = 7;
		cobj = transform.FindChild(name[_type]).gameObject;
		cobj_balloon = transform.FindChild("POP_wave_balloon").gameObject;
		wakeTimer_ = 0;

		// Type 0 plays voice 14 and type 7 plays voice 5. Types 5 and 6 play 15 and 16, and types
		// 1 to 4 play 10 to 13.
		if(_type == 0)voiceID = 14;
		else if(_type ==7)voiceID = 5;
		else if(_type >=5)voiceID = 15 + (_type -5);
		else voiceID = 10+ (_type-1);

	}

	// Update is called once per frame
	void Update () {
		if(wakeTimer_>=0){
			wakeTimer_--;
			// On the first Update wakeTimer_ goes from 0 to -1 and the pop-up appears. Later
			// frames skip this block.
			if(wakeTimer_ == -1){
				actTimer_ = 90;
				cobj.SetActive(true);
				cobj_balloon.SetActive(true);
				blink_in();
				SoundManager.Instance.PlayVoice(voiceID,1);
			}
			return;
		}
		actTimer_--;
		// Fires once, 90 Updates after the pop-up appears. actTimer_ keeps counting down
		// afterwards but never reaches zero again.
		if(actTimer_ == 0){
			delete_start();
		}


	}

	public void blink_start(){

		iTween.Stop(cobj);
		iTween.Stop(cobj_balloon);
		// Fades the pop-up toward 0.52 alpha and the balloon toward 0.2, back and forth over 0.2
		// seconds, until blink_stop fades both back to full alpha.
		iTween.FadeTo(cobj,iTween.Hash("time",0.2f,"a",0.52,"looptype",iTween.LoopType.pingPong));
		iTween.FadeTo(cobj_balloon,iTween.Hash("time",0.2f,"a",0.2f,"looptype",iTween.LoopType.pingPong));
	}
	public void blink_stop(){
		iTween.Stop(cobj);
		iTween.Stop(cobj_balloon);
		iTween.FadeTo(cobj,iTween.Hash("time",0.2f,"a",1f));
		iTween.FadeTo(cobj_balloon,iTween.Hash("time",0.2f,"a",1f));
	}
	public void blink_in(){

		iTween.Stop(cobj);
		iTween.Stop(cobj_balloon);
		// Alpha is set to 0 at once and faded to 1 over 0.2 seconds, while both objects move in
		// from a y of 2.
		iTween.FadeFrom(cobj,iTween.Hash("time",0f,"a",0f));
		iTween.FadeFrom(cobj_balloon,iTween.Hash("time",0f,"a",0f));
		iTween.FadeTo(cobj,iTween.Hash("time",0.2f,"a",1f));
		iTween.FadeTo(cobj_balloon,iTween.Hash("time",0.2f,"a",1f));

		iTween.MoveFrom(cobj,iTween.Hash("y",2,"speed",2f));
		iTween.MoveFrom(cobj_balloon,iTween.Hash("y",2,"speed",2f));
	}
	public void delete_start(){
		iTween.Stop(cobj);
		iTween.Stop(cobj_balloon);
		iTween.FadeFrom(cobj,iTween.Hash("time",0f,"a",1f));
		// Both fades call delete_finish on this object when they complete, and delete_finish
		// destroys the object.
		iTween.FadeTo(cobj,iTween.Hash("time",0.2f,"a",0f,"oncomplete","delete_finish","oncompletetarget",gameObject));
		iTween.FadeFrom(cobj_balloon,iTween.Hash("time",0f,"a",1f));
		iTween.FadeTo(cobj_balloon,iTween.Hash("time",0.2f,"a",0f,"oncomplete","delete_finish","oncompletetarget",gameObject));


	}
	public void delete_finish(){
		Destroy(gameObject);
	}
}
