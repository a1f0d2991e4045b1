using System;

/// <summary>
/// Finishes as soon as its condition holds: at once when started, else on the first frame that it
/// does.
/// </summary>
public class ActionTrigger : GameAction
{
	readonly Func<bool> condition;

	public ActionTrigger(Func<bool> condition)
	{
		this.condition = condition;
	}

	public override void Start()
	{
		base.Start();
		Env.OnUpdate += Update;
		Update();
	}

	void Update()
	{
		if (actionState == ActionState.Started && condition()) Finish();
	}

	protected override void Release()
	{
		base.Release();
		Env.OnUpdate -= Update;
	}
}
