/*
 * Scene singleton that works out, once in Awake, whether the national map is unlocked and whether
 * this is the first time it is seen as unlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NationalMapSentinel : MonoBehaviour {
	[Flags]
	public enum State {
		Blank = 0,
		Unlock = 1,
		Virgin = 2,
		/// <summary>
		/// Both flags set: the map is unlocked and this is its first unlocked visit.
		/// </summary>
		VirginUnlock = 3
	}
	public static NationalMapSentinel Inst = null;
	private State state;
	public State UnlockState {
		get {
			return state;
		}
	}
	private void Awake() {
		// A newer instance replaces an older one by destroying the older one's object.
		if(Inst != null) {
			Destroy(Inst.gameObject);
		}
		Inst = this;
		state = State.Blank;
		// Must come before virgin(), which reads the Unlock bit from state.
		if(unlock()) state |= State.Unlock;
		if(virgin()) state |= State.Virgin;
	}
	private bool unlock() {
		UserStage us = (Common.userData.UserStageList as List<UserStage>).Find(
			s => s.stageId >= 25 && s.isClear
		);
		return us != null;
	}
	private bool virgin() {
		bool status = (state & State.Unlock) != State.Blank;
		status = status && (Common.instance.appData.NationalMapUnLocked == false);
		if(status) {
			// Saves the seen flag at once, so later Awake calls give Unlock without Virgin.
			Common.instance.appData.NationalMapUnLocked = true;
			Common.instance.SaveAppData();
		}
		return status;
	}
}
