/*
 * Shows Number as text with one decimal place on the child named Number.
 */
using UnityEngine;

public class FeverDisp : MonoBehaviour {

    private Vector3 startPos;

    private float ofs_y;
    private TextMesh numberText;
    private float number;

    public float Number
    {
        get
        {
            return number;
        }
        set
        {
            // The label is rewritten only when the value changes; since Awake sets 0, assigning 0
            // first leaves the label's existing text. Number 12 shows as 12.0.
            if (number != value)
            {
                number = value;
                if (numberText != null)
                {
                    numberText.text = number.ToString("F1");
                }
            }
        }
    }

    void Awake()
    {
        numberText = (transform.FindChild("Number").GetComponent("TextMesh") as TextMesh);
        number = 0;
    }
    // Use this for initialization
	void Start () {
        startPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
	}


}
