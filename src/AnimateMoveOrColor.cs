/*
 * Base component with empty virtual hooks that callers use to snap an animator subclass to its
 * start or end state.
 */
using UnityEngine;

public class AnimateMoveOrColor : MonoBehaviour {

	//---------------------------------------------------------------------------------------------
	public virtual void MoveToLastPosition()
	{
	}

	//---------------------------------------------------------------------------------------------
	public virtual void MoveToStartPosition()
	{
	}
}
