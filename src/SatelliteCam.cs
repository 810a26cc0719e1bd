/*
 * Animates a camera's orthographic size along an AnimationCurve as a self-removing component. Add
 * attaches it, Update samples the curve from time zero, and once time passes the last key the
 * optional callback runs and the component destroys itself.
 */
using UnityEngine;

public class SatelliteCam : MonoBehaviour
{
	#region Static methods

	private const float DEFAULT_DURATION = 1.0f;

	public static SatelliteCam Add(Camera cam, AnimationCurve curve, System.Action callback = null)
	{
		var c = cam.gameObject.AddComponent<SatelliteCam>();
		c.cam = cam;
		c.curve = curve;
		c.callback = callback;

		var key = curve.keys[0];
		var key2 = curve.keys[curve.length - 1];
		c.tEnd = key2.time;
		c.t = 0;

		return c;
	}

	#endregion
	#region Members

	private Camera cam;
	private AnimationCurve curve;
	private System.Action callback;
    private float tEnd;
    private float t;

	#endregion

	// Update is called once per frame
	void Update ()
	{
        t += Time.deltaTime;
        cam.orthographicSize = curve.Evaluate(t);
        
        if (t > tEnd) {
            if(callback != null)  callback();
            Destroy(this);
        }
	}
}
