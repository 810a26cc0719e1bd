/*
 * Eases its local position toward a target by a fixed fraction each frame: SetPosition moves it
 * quickly (0.4) toward a point, and 30 frames later the target drops back to y −3 and the easing
 * slows to 0.075, keeping x.
 */
using UnityEngine;

public class FINFIN : MonoBehaviour{

    public Vector3 currPos;
    public Vector3 targPos;
    public int timer;
    public float speed;

	// Use this for initialization
	void Start () {
        timer = 0;
        currPos = new Vector3(0.0f, -3.0f, 0.0f);
        targPos = currPos;
	}
	
	// Update is called once per frame
	void Update () {
        if (timer > 0)
        {
            timer--;
            if (timer == 0)
            {
                targPos = new Vector3(targPos.x, -3.0f, 0.0f);
                speed = 0.075f;
            }
        }

        currPos += (targPos - currPos) * speed;
        transform.localPosition = currPos;
	}

    public void SetPosition(Vector3 targ)
    {
        timer = 30;
        targPos = targ;
        speed = 0.4f;
    }
}
