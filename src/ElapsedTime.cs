/*
 * Counts seconds on the attached UILabel's object while active, and redraws the label each frame
 * only when the "debug" preference is anything other than "OFF". Begin shows the object and
 * restarts from zero. Stop and End pause the count. Resume continues without clearing it.
 */
using UnityEngine;

public class ElapsedTime : MonoBehaviour
{
	private float t;
	private bool isActive;

	private UILabel label;

	private bool isDebug;
	private void Awake()
	{
		label = GetComponent<UILabel>();
		
		string temp = PlayerPrefs.GetString("debug", "OFF");
		
		if (temp == "OFF") {
			isDebug = false;
		}
		else {
			isDebug = true;
		}
		
	}
	
	// Use this for initialization
	void Start ()
	{	
		isActive = false;
		Reset();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isActive) {
			t += Time.deltaTime;

			if(isDebug) {
				Format();
			}
		}
	}
	
	private void Format()
	{
		System.TimeSpan ts = System.TimeSpan.FromSeconds(t);
		// For t = 75.34 the TimeSpan is 1 min 15 s 340 ms, which shows as "01:15:34". ts.Minutes
		// excludes hours, so the minutes wrap after 59.
		string elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Minutes, ts.Seconds, ts.Milliseconds/10);
		label.text = elapsedTime;
	}
	
	public void Reset()
	{
		t = 0f;
		label.text = string.Empty;
	}
	
	public void Resume()
	{
		isActive = true;
	}
	
	public void Begin()
	{
		if ( !gameObject.activeInHierarchy ) {
			gameObject.SetActive(true);
		}

		isActive = true;
		Reset();
	}
	
	public void Stop()
	{
		isActive = false;
	}
	
	public void End()
	{
		isActive = false;
	}
}
