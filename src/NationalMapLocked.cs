/*
 * Window with no members of its own, registered in the prefab index and opened as a single
 * instance.
 */
using UnityEngine;

public class NationalMapLocked : WindowSingular {
	static NationalMapLocked() {
		UniversalConstants.PrefabIndex[typeof(NationalMapLocked)] = "Prefabs/StageSelect/NationalMapLocked";
	}
	public static NationalMapLocked Open() {
		return Open<NationalMapLocked>();
	}
}
