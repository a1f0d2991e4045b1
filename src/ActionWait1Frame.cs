/// <summary>
/// Finishes on the next frame.
/// </summary>
public class ActionWait1Frame : GameAction
{
	public override void Start()
	{
		base.Start();
		Env.OnUpdate += Update;
	}

	void Update()
	{
		Finish();
	}

	protected override void Release()
	{
		base.Release();
		Env.OnUpdate -= Update;
	}
}
