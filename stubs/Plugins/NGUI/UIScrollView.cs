// Stand-in for NGUI's UIScrollView and UIDragScrollView (outside library): nothing scrolls here; a reset puts the scroll bar back at the top.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public UIProgressBar verticalScrollBar;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	public void ResetPosition()
	{
		if (verticalScrollBar != null) verticalScrollBar.value = 0f;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
