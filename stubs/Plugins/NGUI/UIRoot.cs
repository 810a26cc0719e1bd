// Stand-in for NGUI's UIRoot (outside library): the active UI roots and their design height.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 720;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
