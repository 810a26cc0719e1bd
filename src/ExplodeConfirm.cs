/*
 * Each time the dialog is enabled, its message is set to one of four localized lines whose keys
 * are numbered 1 through 4.
 */
using System;
using UnityEngine;

/// <summary>
/// 確認ダイアログのメッセージを有効化時にランダムに切り替えるクラスです。
/// </summary>
public class ExplodeConfirm : MonoBehaviour
{
	private UILabel message;
	private const int nPattern = 4;

	private void Awake()
	{
		message = transform.FindChild("Label_Message").GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		int choice = UnityEngine.Random.Range(0, nPattern);
		message.text = Localization.Get("JibakunLine" + (choice + 1).ToString());
	}
}
