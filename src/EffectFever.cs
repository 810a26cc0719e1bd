/*
 * Works out the fever duration from base level and skills, then slows all four particle systems so
 * the effect lasts that long.
 */
using UnityEngine;

public class EffectFever : MonoBehaviour {

    ParticleSystem parentPS;
    ParticleSystem childPS_0;
    ParticleSystem childPS_1;
    ParticleSystem childPS_2;
    
    public float FeverTime {get; private set;}

	// Use this for initialization
	void Awake () {
        parentPS = (ParticleSystem)transform.GetComponent("ParticleSystem");
	    childPS_0 = (ParticleSystem)gameObject.transform.FindChild("Light").GetComponent("ParticleSystem");
	    childPS_1 = (ParticleSystem)gameObject.transform.FindChild("Particle").GetComponent("ParticleSystem");
        childPS_2 = (ParticleSystem)gameObject.transform.FindChild("star").GetComponent("ParticleSystem");

        var addTime = 0.0f;
        int baseLevel = Common.userData.BaseLevel;
        DataUserBase master = Common.masterData.GetDataUserBase(baseLevel);
        if(master != null){
        	// addFeverTime is in tenths of a second; for example, 25 adds 2.5 seconds, giving a
        	// FeverTime of 12.5.
        	addTime = master.addFeverTime / 10.0f;

        	Debug.Log("Add Ferver Time : " + addTime);
        }
        FeverTime = 10.0f + addTime;
        
        float playingRate = 1.0f;
		int increase = 0; 
		if (BPSkill.HasSkill(BPSkill.Kinds.IncreaseFeverTime)) {
			increase += BPSkill.GetTotalParam(BPSkill.Kinds.IncreaseFeverTime);
		}
		if (BPSkill.HasSkill(BPSkill.Kinds.DecreaseFeverTime)) {
			increase -= BPSkill.GetTotalParam(BPSkill.Kinds.DecreaseFeverTime);
		}
		if (increase != 0) {
			// The skill total is a percentage; for example, a net +20 turns 12.5 into 15.
			FeverTime *= 1.0f + (increase / 100.0f);
		}
        // Playback slows in proportion to the longer duration; for example, a FeverTime of 12.5
        // gives speed 0.8.
        playingRate /= FeverTime / 10.0f;
        parentPS.playbackSpeed = playingRate;
        childPS_0.playbackSpeed = playingRate;
        childPS_1.playbackSpeed = playingRate;
        childPS_2.playbackSpeed = playingRate;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
