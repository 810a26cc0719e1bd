/*
 * Each time the component is enabled, it plays player0's tween forward when that reference is set.
 */
using UnityEngine;

public class WindowTween : MonoBehaviour {

	public GameObject closeButton;
	public GameObject okButton;

	private TweenPosition tp0;
	private TweenPosition tp1;

	private UIPlayTween player0;
	private UIPlayTween player1;
	private UIPlayTween player2;

	void Awake () {
	

	}
	
	void OnEnable () {

		// 表示状態が変わるので、再生前にまず表示状態を復元させる。
		if (player0) player0.Play(true);

	}
}
