/// <summary>
/// Runs its actions one after another, each starting when the one before it finishes; it finishes
/// after the last. Terminating it terminates the running action.
/// </summary>
public class ActionSequence : GameAction
{
	readonly GameAction[] actions;
	int current = -1;
	bool starting;

	public ActionSequence(params GameAction[] actions)
	{
		this.actions = actions;
	}

	public override void Start()
	{
		base.Start();
		current = -1;
		StartNext();
	}

	void StartNext()
	{
		while (actionState == ActionState.Started)
		{
			current++;
			if (current >= actions.Length)
			{
				Finish();
				return;
			}
			GameAction action = actions[current];
			action.onFinished = HandleFinished;
			starting = true;
			action.Start();
			starting = false;
			// A child still running calls back when it finishes; one that was stopped ends the run.
			if (action.actionState != ActionState.Finished) return;
		}
	}

	void HandleFinished(GameAction action)
	{
		action.onFinished = null;
		if (!starting && current < actions.Length && actions[current] == action) StartNext();
	}

	public override void Terminate()
	{
		if (actionState != ActionState.Started) return;
		if (current >= 0 && current < actions.Length) actions[current].Terminate();
		base.Terminate();
	}
}
