/*
 * Trigger contracts: active triggers expose Update, passive ones expose Check, both taking no
 * arguments.
 */
using UnityEngine;

public interface IActiveTrigger {
	void Update();
}

public interface IPassiveTrigger {
	void Check();
}
