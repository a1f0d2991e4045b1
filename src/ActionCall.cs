using System;

/// <summary>
/// Calls its delegate when started, then finishes.
/// </summary>
public class ActionCall : GameAction
{
	readonly Action call;

	public ActionCall(Action call)
	{
		this.call = call;
	}

	public override void Start()
	{
		base.Start();
		call();
		Finish();
	}
}
