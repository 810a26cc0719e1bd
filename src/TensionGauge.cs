/*
 * A tension gauge of two mirrored bars, each with ten segment objects, HUD_tension01 to
 * HUD_tension10, under the L and R parents. Setting Number clamps negative values to zero and
 * shows on both sides each segment whose id is below the value, so 3.5 lights ids 0 to 3.
 * IsMaxGauge is true from 10 upward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TensionGauge : MonoBehaviour
{
	public class ControlGauge
	{
		public GameObject gobj;
		public int id;
	}

	private const int maxgauge = 10;
	private const int MaxScaleX = 40;
	private IList<ControlGauge> innerList;

    private float number;
	public float Number {
		get {return number;}
		set {
			this.number = value;
			if (this.number < 0) {
				this.number = 0;
			}
			foreach(var item in this.innerList) {
                // Unity's bool test on gobj skips segments whose objects were destroyed.
                if (item.gobj) item.gobj.SetActive(item.id < this.number);
			}
		}
	}

    private GameObject obj_l;
    private GameObject obj_r;

	void Start ()
	{
        obj_l = transform.FindChild("HUD_tension00L").gameObject;
        obj_r = transform.FindChild("HUD_tension00R").gameObject;
        // The Number setter walks this list, so Number must not be set before Start has built it.
        innerList = new List<ControlGauge>();
        for (var i = 0; i < 2; ++i) {
            Transform tr = (i == 0) ? obj_l.transform : obj_r.transform;
            for (int j = 0; j < maxgauge; ++j) {
                string key = "HUD_tension" + (j+1).ToString("00");
                var go = tr.FindChild(key).gameObject;
                var controlGauge = new ControlGauge { gobj = go, id = j,};
                this.innerList.Add(controlGauge);
            }
        }
	    this.SetTension(0);
	}

	void Update ()
	{
	}

	public void SetTension(float n)
	{
		this.Number = n;
	}

	public bool IsMaxGauge()
	{
		return (this.Number >= maxgauge);
	}
}
