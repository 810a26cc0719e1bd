// Stand-in for NGUI's UIPopupList (outside library): its choices and the chosen one; no popup is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();

	[SerializeField] string mSelectedItem;

	public string value { get { return mSelectedItem; } set { mSelectedItem = value; } }
}
