using UnityEngine;
using System.Collections;

/// <summary>
/// FPSとメモリ使用量を表示するスクリプト
/// </summary>
public class FPS : MonoBehaviour
{
	// FPSを計測する間隔（秒）
	public float updateInterval = 0.5f;
	
	public bool showFlag = false;
	private float accum = 0f; 	// FPS accumulated over the interval
    private float frames = 0f; 	// Frames drawn over the interval
    private float timeleft; 	// Left time for current interval
	private int allocMemory;

	private string textFPS;
	private string textMemory;
	
	private UILabel label;
	
	// Use this for initialization
	IEnumerator Start()
	{
		accum = 0f;
		frames = 0f;
		textFPS = "";
		timeleft = updateInterval;
		
		label = gameObject.GetComponent<UILabel>();
		
		if (showFlag) {
			gameObject.SetActive(true);
		} else {
			// With showFlag off, the whole overlay object is destroyed.
			Destroy(gameObject);
		}
		
		while (Common.userData.IsInitialized == false) 
		{
			yield return null; 
		}
		
	}
	
	// Update is called once per frame
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds its own rate. With timeScale 1 and deltaTime 0.02 it adds 50, and the
		// average comes out at the end of the interval.
		accum += Time.timeScale / Time.deltaTime;
		
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if (timeleft <= 0.0f) {
			textFPS = "" + ( accum / frames ).ToString("f2");
			timeleft = updateInterval;
			accum = 0f;
			frames = 0f;
		} 
		
		// Passing false reads the current size without forcing a collection.
		allocMemory = (int)System.GC.GetTotalMemory(false);
		textMemory = allocMemory.ToString( "0" ) + "B";
		
		label.text = Common.userData.UserID + "\n"
			+ Cult.Environment.ConnectServer + "\n"
			+ textMemory + "\n"
			+ textFPS;
	}
}
