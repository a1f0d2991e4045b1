/*
 * Enums for track path markers, race phase types and prepare points. PathFlag and Phase set
 * explicit values, so each member's integer stays fixed; PathFlag runs 0 to 17 and Phase 0 to 8,
 * both without gaps.
 */
namespace Racing
{
	/// <summary>
	/// Path flag enumeration
	/// </summary>
	public enum PathFlag 
	{ 
		START = 0,
		TURN_START = 1,
		TURN_END = 2,
		DELETE_THIS_TURN_PREPARE = 3,
		RESERVED_2 = 4,
		TIME_ADJUST_START = 5,
		TIME_ADJUST_END = 6,
		SLOWDOWN = 7,
		ACCELERATE = 8,
		FINISH = 9,
		DELETE_THIS_STUNT_PREPARE = 10,
		STUNT_UP       = 11,
		JUMP_UP        = 12,
		DELETE_THIS_JUMP_PREPARE = 13,
		MOGUL_START = 14,
		MOGUL_END = 15,
		INTERNAL_NODE = 16,
		STEP_UP_JUMP = 17
	}

	/// <summary>
	/// Phase type enumeration
	/// </summary>
	public enum Phase
	{ 
		UNDEFINED = 0,
		START = 1,
		STRAIGHT = 2,
		JUMP = 3,
		TURN = 4,
		CRASH = 5,
		STUNT = 6,
		MOGUL = 7,
		STEP_UP = 8
	}

	public enum PreparePoint
	{
		TURN_PREPARE,
		STUNT_PREPARE,
		JUMP_PREPARE,
		MOGULS_PREPARE,
		STEP_UP_JUMP_PREPARE,
		FINISH_PREPARE
	}
}
