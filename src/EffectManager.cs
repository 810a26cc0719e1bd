using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds spawned particle effects and destroys each one once it has no live particles.
/// </summary>
public class EffectManager : MonoBehaviour {

    private IList<ParticleSystem> activeEffects = new List<ParticleSystem>();
    private float timer;
    
    // Use this for initialization
    void Awake () {
        NotificationCenter.DefaultCenter.AddObserver(this, "OnAddActiveEffect");
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        timer += Time.deltaTime;
        // Sweeps about once a second rather than every frame.
        if(timer >= 1.0f){
            Sweep();
            timer = 0.0f;
        }
	}

    void Sweep(){
        // Copied to a list first because removing from activeEffects while enumerating it would
        // throw.
        IList<ParticleSystem> rems = activeEffects.Where(eff => eff.particleCount == 0).ToList();
        foreach(ParticleSystem rem in rems){
            activeEffects.Remove(rem);
            Destroy(rem.gameObject);
        }
    }

    public void AddActiveEffect(ParticleSystem ps){
        activeEffects.Add(ps);
    }

    /// <summary>
    /// A null notification is ignored; otherwise the "eff" entry must hold a ParticleSystem.
    /// </summary>
    public void OnAddActiveEffect(NotificationCenter.Notification param){
        if(param != null){
            ParticleSystem ps = param.data["eff"] as ParticleSystem;
            AddActiveEffect(ps);
        }
    }
}
