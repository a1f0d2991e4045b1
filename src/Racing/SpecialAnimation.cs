/*
 * Three special animation cues: turn start, turn end and stunt prepare.
 */
using UnityEngine;

namespace Racing
{
	public enum SpecialAnimation 
	{ 
		TURN_START,
		TURN_END, 
		STUNT_PREPARE
	}
}
