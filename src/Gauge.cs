/*
 * An HP bar: Setup stores the maximum and a width reference, then Number sizes the frame from that
 * reference and fills the inner bar in proportion to Number / MaxNumber. Once Number is zero,
 * Update shrinks the frame by 10% per frame.
 */
using UnityEngine;

public class Gauge : MonoBehaviour {
    private const float DefaultScaleX = 40;
    private GameObject outer;
    private GameObject inner;
    private float maxScaleX;
    private float number;
    public float MaxNumber { get; set; }

	private float gaugescale;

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

			// Frame scale is maxScaleX / 60 clamped to 0.2–2. Setup(50, 100, 90) gives 1.5, an
			// inner width of 0.5 × 40 × 1.5 = 30 and an inner x of −1.23.
			float outerScale = maxScaleX / 60f;
			if(outerScale > 2.0f) outerScale = 2.0f;
			if(outerScale < 0.2f) outerScale = 0.2f;

			if(outer)
            {
				outer.transform.localScale = new Vector3(outerScale, 1, 1);
			}

			float ofsx = (-0.820f*outerScale);
            float scaleX = (Number / MaxNumber) * DefaultScaleX * outerScale;

            if (inner)
            {
                inner.transform.localScale = new Vector3(scaleX, 1, 1);
                Vector3 p = inner.transform.localPosition;
                p.x = ofsx;
                inner.transform.localPosition = p;
            }
        }
    }

    void Awake()
    {
		outer = transform.FindChild("gauge_frame").gameObject;
		inner = transform.FindChild("gauge_inner").gameObject;
        

		gaugescale = 1.0f;
		// Until Setup, the frame scale clamps to 0.2.
		maxScaleX = 0;  // 2014.8.20 どっちも0から始まるように変更したら敵複数体でもゲージがロジカルに増減するようになった
    }

    void Update()
    {
		if(number <= 0)
        {
            gaugescale *= 0.9f;
			float outerScale = MaxNumber / (maxScaleX * 1.5f);
			if(outerScale > 2.0f) outerScale = 2.0f;
			if(outerScale < 0.2f) outerScale = 0.2f;

			if(outer)
            {
				outer.transform.localScale = new Vector3(outerScale*gaugescale, 1, 1);
			}
		}
    }

    //2014.10.12 ゲージの計算に使用する最大値を追加
    public void Setup(int n, int maxN, int maxScale)
    {
        // Order matters: the Number setter reads MaxNumber and maxScaleX.
        MaxNumber = (float)maxN;
        maxScaleX = (float)maxScale;
        Number = n;
    }
}
