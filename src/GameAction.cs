using System;

/// <summary>
/// A step of the game's flows: Start runs it, and it ends by Finish (done) or Terminate (stopped
/// from outside); either way Release frees what it holds. A parent such as ActionSequence is
/// told when a child finishes.
/// </summary>
public abstract class GameAction
{
	public ActionState actionState = ActionState.Created;

	internal Action<GameAction> onFinished;

	public virtual void Start()
	{
		actionState = ActionState.Started;
	}

	protected virtual void Finish()
	{
		if (actionState != ActionState.Started) return;
		actionState = ActionState.Finished;
		Release();
		if (onFinished != null) onFinished(this);
	}

	public virtual void Terminate()
	{
		if (actionState != ActionState.Started) return;
		actionState = ActionState.Terminated;
		Release();
	}

	protected virtual void Release()
	{
	}
}
