/*
 * Lists the battle kinds, numbered by order from ARENA as 0 to WIZARD as 3.
 */
using UnityEngine;
using ElriVex.Controller;
using ElriVex.Component;
using ElriVex.Component.Audio;
using Core;
using Gen;
using ElriVex;
using ElriVex.Controller.Avatar;

namespace ElriVex.Arena {
	public enum BattleType {
		ARENA,
		LIBRARY,
		ENCOUNTER,
		WIZARD,
	}
}
