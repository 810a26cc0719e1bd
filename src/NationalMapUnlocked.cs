/*
 * Window registered in the prefab index and opened as a single instance through Open.
 */
using UnityEngine;

public class NationalMapUnlocked : WindowSingular {
	static NationalMapUnlocked() {
		UniversalConstants.PrefabIndex[typeof(NationalMapUnlocked)] = "Prefabs/StageSelect/NationalMapUnLocked";
	}
	public static NationalMapUnlocked Open() {
		return Open<NationalMapUnlocked>();
	}
}
