/*
 * The fever projectile rises in fixed 1/60-second steps. It dips briefly at first, then climbs
 * with growing force, and returns to the pool after five seconds. Each step also runs the base
 * Update, which starts the fade-out at the top.
 */
using UnityEngine;
	
    public class FlameArrow : BaseBullet {
		
		// child
		private Transform childTrans;
		
		/*--------------------------------------------------*/
		private int count;
		private float speed;
		
		/*-----------------------------------------------------------------------*/
		// Awake
		
		public override void Awake() {
            // childName has to be set before base.Awake, which looks the child up by this name.
            childName = "eff";
			count = 0;
			speed = 5f;
            IsPierce = false;
            Impact = 0;
            IsBomb = false;
			
			// childを取得
			childTrans = gameObject.transform.FindChild(childName);
			childTrans.gameObject.SetActive(true);
			particleSystem = childTrans.GetComponent<ParticleSystem>();
			
			base.Awake();
		}
		
		/*-----------------------------------------------------------------------*/
		// Use this for initialization
		
		public override void Start() {
			base.Start();
		}
		
		/*-----------------------------------------------------------------------*/
		// Update is called once per frame
		
		public override void Update() {
			elapsedTime += Time.deltaTime;
			if (elapsedTime > 5.0f) {
				ObjectPool.Destroy(gameObject);
			}
			
			// FPS Control
	        delta += Time.deltaTime; 
	        int frame = (int)(delta / (1.0f / 60.0f));
	        delta -= (frame * (1.0f / 60.0f));
	        if (frame < 1) {
	            frame = 1;
	            delta = 0;
	        }
	        if (frame > 4) {
	            frame = 4;
	            delta = 0;
	        }
	        for (int i = 0; i < frame; i++) {
				float forceNum;
				// The first three steps push down at 0.5, and after that the upward force starts
				// at 5 and grows by 0.1 per step.
				if (count <= 2) {
					forceNum = -0.5f;
				} else {
					forceNum = speed;
				}

                speed += 0.1f;
				
				// add Force
				rigidbody.AddForce(new Vector3(0.0f, forceNum, 0.0f));
				
				count++;
				
				base.Update();
	        }
		}
		
		// public method
		/*-----------------------------------------------------------------------*/
		// Setup BP Data

        public override void Setup(DataBp dataBp, StageEntity.Kinds kind, int level, int chain, int combo) {
			// Motion counters and velocity are reset before the base Setup, because the instance
			// is reused from the pool.
			count = 0;
			speed = 5f;
			isHit = false;
			particleSystem.startLifetime = 2f;
			rigidbody.velocity = new Vector3(0, 0, 0);

            base.Setup(dataBp, kind, level, chain, combo);
		}
		
		public override void OnTriggerEnter(Collider hit) {
			base.OnTriggerEnter(hit);
		}
	}
