// Stand-in for NGUI's UIInput (outside library): holds the typed text and shows it on its label; a change runs onChange with current set.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	// 入力欄の文字を見せるラベル（インスペクタでつなぐ）
	public UILabel label;

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			UIInput before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}
