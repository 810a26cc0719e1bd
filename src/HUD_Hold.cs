/*
 * Shows the two hold slots in the HUD only when the user owns the matching item, ids 301 and 302,
 * which equal the Hold entries of Item.ItemId. Start hides both slots and clears the held BP
 * references and flags, then enables each slot whose item is found in the user's item list.
 */
using System.Linq;
using UnityEngine;

public class HUD_Hold : MonoBehaviour {
	private GameObject hold001;
	private GameObject hold002;

	public BP holdBP001 { get; set; }

	public BP holdBP002 { get; set; }

	public bool IsEnabled001 { get; set; }

	public bool IsEnabled002 { get; set; }

	public bool IsSet001 { get; set; }

	public bool IsSet002 { get; set; }

	void Start() {
		hold001 = transform.FindChild("cult_HUDHOLD001A").gameObject;
		hold002 = transform.FindChild("cult_HUDHOLD002A").gameObject;
		hold001.SetActive(false);
		hold002.SetActive(false);
		holdBP002 = (holdBP001 = null);
		IsEnabled002 = (IsEnabled001 = false);
		IsSet002 = (IsSet001 = false);
		// Is Enabled ?
		bool hasHold001 = Common.userData.UserItemList.Where((UserItem n) => n.itemId == 301).Count() > 0;
		bool hasHold002 = Common.userData.UserItemList.Where((UserItem n) => n.itemId == 302).Count() > 0;
		if (hasHold001) {
			hold001.SetActive(true);
			IsEnabled001 = true;
		}
		if (hasHold002) {
			hold002.SetActive(true);
			IsEnabled002 = true;
		}
	}

	void Update() {
	}
}
