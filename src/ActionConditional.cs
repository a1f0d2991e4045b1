using System;

/// <summary>
/// When started, asks its condition and runs the first action if it holds, else the second (if
/// any); it finishes when that action does.
/// </summary>
public class ActionConditional : GameAction
{
	readonly Func<bool> condition;
	readonly GameAction onTrue;
	readonly GameAction onFalse;
	GameAction running;

	public ActionConditional(Func<bool> condition, GameAction onTrue, GameAction onFalse)
	{
		this.condition = condition;
		this.onTrue = onTrue;
		this.onFalse = onFalse;
	}

	public ActionConditional(Func<bool> condition, GameAction onTrue) : this(condition, onTrue, null)
	{
	}

	public override void Start()
	{
		base.Start();
		running = condition() ? onTrue : onFalse;
		if (running == null)
		{
			Finish();
			return;
		}
		running.onFinished = delegate { Finish(); };
		running.Start();
	}

	public override void Terminate()
	{
		if (actionState == ActionState.Started && running != null) running.Terminate();
		base.Terminate();
	}
}
