/*
 * Animates a floating score number. It rises and then falls, is pulled sideways toward the point
 * (TARG_X, TARG_Y), and spins its banner child. Once it drops below TARG_Y or 180 steps pass, it
 * adds its score to the stage display, fades out and hands itself to ObjectPool.Destroy. Movement
 * runs in fixed 1/60-second steps counted from real frame time. The spawner sets score and level
 * before Start runs, and these choose the banner size, the sorting order and the closing sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ScorePopup : MonoBehaviour
{
	const float TARG_X = -0.53f;
	const float TARG_Y = -1.9f;

	public TextMesh scorePopupText = null;
	public TextMesh shadowText = null;
	int actTimer_;
    public int score;
    public int level;

    float rot;
    float spd;
    float spdx;

    float scale = 1.0f;

    GameObject banner;

    float delta = 0f;
    float rotspd;

    void Awake()
    {
		actTimer_ = 180;
		delta = 0.0f;
		spd = -0.01f;
		spdx = 0.005f;
        rotspd = 1.0f;
        blink_in();
    }

    // Use this for initialization
    void Start()
    {
		scorePopupText = this.GetComponent ("TextMesh") as TextMesh;
        var shadow = transform.FindChild("shadow").gameObject;
        if (shadow)
        {
            shadowText = shadow.GetComponent("TextMesh") as TextMesh;
            if (shadowText)
            {
                // The shadow copies whatever text the spawner has set by now;
                // StageEffect.InvokeScorePopup sets the label right after creating the popup,
                // before Start can run.
                shadowText.text = scorePopupText.text;
            }
        }
        banner = transform.FindChild("eff").gameObject;
        // The coroutine runs on the StageEffect singleton, so the two-second star effect is still
        // destroyed after this popup is gone.
        SingletonMonoBehaviour<StageEffect>.Instance.StartCoroutine(CoEffect(transform.localPosition + new Vector3(0.0f, 0.0f, -1)));
        if (transform.localPosition.x < TARG_X)
        {
            rotspd = -1.0f;
        }
        else
        {
            rotspd = 1.0f;
        }
        spdx *= rotspd;
        // Reseeds Unity's shared Random with this instance's id, then offsets z by 0.00 to 0.09 so
        // overlapping popups get distinct depths.
        Random.seed = GetInstanceID();
        transform.Translate(new Vector3(0.0f, 0.0f, Random.Range(0, 10) * 0.01f));

        if (level == -1)
        {
            GetComponent<Renderer>().sortingOrder = 6;
            if (banner)
            {
                banner.GetComponent<Renderer>().sortingOrder = 6;
            }
        }

        // Only the banner is scaled. For example, score 5000 gives 0.32 × 0.8 = 0.256, and any
        // score from 100000 up gives 0.352.
        if (score < 1000)
        {
            scale = 0.26f;
        }
        else if(score < 10000)
        {
            scale = 0.32f;
        }
        else if (score < 100000)
        {
            scale = 0.38f;
        }
        else
        {
            scale = 0.44f;
        }
        scale *= 0.8f;
        if (banner)
        {
            banner.transform.localScale = new Vector3(scale, scale, 1.0f);
        }
	}

	// Update is called once per frame
	void Update()
    {
        delta += Time.deltaTime;
        // Converts elapsed time into whole 1/60 s steps and carries the remainder into the next
        // frame; a delta of 0.05 gives 3 steps with almost nothing left over.
        int frameCount = (int)(delta / (1f / 60f));
        delta -= frameCount * (1f / 60f);

        // Every frame runs at least one step and at most four, and clamping drops the leftover
        // time; above 60 fps the popup therefore moves faster than real time.
        if (frameCount < 1)
        {
            frameCount = 1;
            delta = 0.0f;
        }
        if (frameCount > 4)
        {
            frameCount = 4;
            delta = 0.0f;
        }
        for (int n = 0; n < frameCount; n++)
        {
            spdx *= 0.96f;
            // Works as a damped spring toward TARG_X: speed decays 4% per step and gains 0.1% of
            // the remaining distance.
            spdx += (TARG_X - transform.localPosition.x) * 0.001f;
            // spd starts at -0.01, so the popup rises first; after about 23 steps spd turns
            // positive and it falls.
            spd += 0.00045f;
			transform.Translate (new Vector3 (spdx, -spd, 0f));

            rot += 1.2f * rotspd;
			if(banner)
			{
                banner.transform.localEulerAngles = new Vector3 (0f, 0f, rot);
			}

            actTimer_--;
            if (actTimer_ > 0)
            {
                if (transform.localPosition.y < TARG_Y)
                {
                    actTimer_ = 0;
                }
            }
            // Exactly one step sees 0, and later steps push the timer negative, so the score is
            // added and delete_start called once.
            if (actTimer_ == 0)
            {
                Singleton.Instance<StageScene_Game>().AddStageScoreDisp(score);
                delete_start();
            }
        }
	}

    public void blink_start()
    {
		iTween.Stop (gameObject);
        iTween.FadeTo(gameObject, iTween.Hash("time", 0.5f, "a", 0.5f, "looptype", iTween.LoopType.pingPong));
    }

    public void blink_stop()
    {
        iTween.Stop(gameObject);
        iTween.FadeTo(gameObject, iTween.Hash("time", 0.5f, "a", 1.0f));
    }

    public void blink_in()
    {
        iTween.Stop(gameObject);
        iTween.FadeFrom(gameObject, iTween.Hash("time", 0.0f, "a", 0.0f));
        iTween.FadeTo(gameObject, iTween.Hash("time", 0.1f, "a", 1.0f));
    }

    public void delete_start()
    {
        iTween.Stop(gameObject);
        iTween.FadeFrom(gameObject, iTween.Hash("time", 0.0f, "a", 1.0f));
        // After the 0.05 s fade to transparent, iTween calls delete_finish by name.
        iTween.FadeTo(gameObject, iTween.Hash("time", 0.05f, "a", 0.0f, "oncomplete", "delete_finish"));
    }

    public void delete_finish()
    {
		SingletonMonoBehaviour<StageEffect>.Instance.StartCoroutine(CoEffect(transform.localPosition + new Vector3(0.0f, 0.0f, -1)));
        if (level == -1)
        {
            SoundManager.Instance.PlaySE((int)BGM.SE_52, false);
        }
        else
        {
            SoundManager.Instance.PlaySE((int)BGM.SE_06, false);
        }
        ObjectPool.Destroy(this.gameObject);
    }

    public IEnumerator CoEffect(Vector3 pos)
    {
        GameObject eff = ObjectPool.InstantiateResources("Effects/cult_EFFSTAR001");
        eff.transform.localPosition = pos;
        yield return new WaitForSeconds(2.0f);
        ObjectPool.Destroy(eff);
    }
}
