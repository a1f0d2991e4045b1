using UnityEngine;

/// <summary>
/// Finishes once the given number of real seconds has passed, whatever the time scale.
/// </summary>
public class ActionDelayRealtimeSec : GameAction
{
	readonly float seconds;
	float endTime;

	public ActionDelayRealtimeSec(float seconds)
	{
		this.seconds = seconds;
	}

	public override void Start()
	{
		base.Start();
		endTime = Time.realtimeSinceStartup + seconds;
		Env.OnUpdate += Update;
	}

	void Update()
	{
		if (actionState == ActionState.Started && Time.realtimeSinceStartup >= endTime) Finish();
	}

	protected override void Release()
	{
		base.Release();
		Env.OnUpdate -= Update;
	}
}
