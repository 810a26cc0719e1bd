using UnityEngine;

/// <summary>
/// シーン切替中に出すローディング画面（Common の UIRootCommon 配下）
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public void Show(bool show)
	{
		gameObject.SetActive(show);
	}
}
