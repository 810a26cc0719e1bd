// Stand-in for NGUI's UIPopupList (outside library): its choices and the chosen one. No popup is
// drawn: a tap opens the drop-down as one child per choice (named by the choice); a tap on one
// chooses it and closes the drop-down.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();

	[SerializeField] string mSelectedItem;

	public string value { get { return mSelectedItem; } set { mSelectedItem = value; } }

	GameObject dropDown;

	void OnClick()
	{
		if (dropDown != null) { Destroy(dropDown); return; }
		dropDown = new GameObject("Drop-down List");
		dropDown.transform.parent = transform;
		dropDown.layer = gameObject.layer;
		foreach (string item in items)
		{
			GameObject choice = new GameObject(item);
			choice.transform.parent = dropDown.transform;
			choice.layer = gameObject.layer;
			choice.AddComponent<UILabel>().text = item;
			choice.AddComponent<Choice>().list = this;
		}
	}

	class Choice : MonoBehaviour
	{
		public UIPopupList list;

		void OnClick()
		{
			list.value = name;
			Destroy(list.dropDown);
		}
	}
}
