using UnityEngine;

/// <summary>
/// Finishes once the given number of game seconds (Time.time, slowed by the time scale) has passed.
/// </summary>
public class ActionDelaySec : GameAction
{
	readonly float seconds;
	float endTime;

	public ActionDelaySec(float seconds)
	{
		this.seconds = seconds;
	}

	public override void Start()
	{
		base.Start();
		endTime = Time.time + seconds;
		Env.OnUpdate += Update;
	}

	void Update()
	{
		if (actionState == ActionState.Started && Time.time >= endTime) Finish();
	}

	protected override void Release()
	{
		base.Release();
		Env.OnUpdate -= Update;
	}
}
