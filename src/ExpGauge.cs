/*
 * Shows Number as a horizontal bar by scaling this object's own x to Number / MaxNumber of its
 * starting width; y is set to that starting width as well.
 */
using UnityEngine;

public class ExpGauge : MonoBehaviour {
    private GameObject inner;
    private float number;
    private float defaultScale = 0.3f;
    public float MaxNumber { get; set; }

    public float Number {
        get
        {
            return number;
        }
        set
        {
            number = value;
            if (number < 0)
            {
                number = 0;
            }

            if (inner && MaxNumber > 0)
            {
                // With a starting x of 0.3 and MaxNumber 1000, Number 250 gives 0.075; values
                // above MaxNumber are not capped.
                float x = (number / MaxNumber)*defaultScale;

                inner.transform.localScale = new Vector3(x, defaultScale, 1);
            }
        }
    }

    void Awake()
    {
        defaultScale = transform.localScale.x;
        
        inner = this.gameObject;
        MaxNumber = 1000f;
        Number = 0f;
    }
	
    void Update()
    {
		
    }

    public void Setup(int n, int maxN)
    {
        MaxNumber = maxN;
        Number = n;
    }
}
