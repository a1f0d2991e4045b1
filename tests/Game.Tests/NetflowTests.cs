/*
 * Checks that Env.netflow runs queued operations one at a time, in order. RecordedOperation logs
 * its name when it starts, and on Succeed it reports success to netflow and then finishes, after
 * which the next queued operation starts.
 */
using System.Collections.Generic;
using Services;
using Xunit;

public class NetflowTests
{
	class RecordedOperation : Operation
	{
		readonly string name;
		readonly List<string> log;

		public RecordedOperation(string name, List<string> log)
		{
			this.name = name;
			this.log = log;
		}

		public override void Start()
		{
			base.Start();
			log.Add(name);
		}

		public void Succeed()
		{
			// Success is reported before Finish, and the test expects the next operation to have
			// started by the time Succeed returns.
			Env.netflow.HandleOperationSucceed(this);
			Finish();
		}
	}

	[Fact]
	public void Queued_operations_run_one_at_a_time_in_order_each_after_the_one_before_succeeds()
	{
		GameRun.Start(GameRun.NewDataFolder());
		// Waits until operations queued by the start itself have drained, so the log holds only
		// the test's own operations.
		UnityEngine.FrameLoop.RunUntil(() => !Env.netflow.HasOngoingOperation(), 1000);
		List<string> started = new List<string>();
		RecordedOperation first = new RecordedOperation("first", started);
		RecordedOperation second = new RecordedOperation("second", started);
		RecordedOperation third = new RecordedOperation("third", started);

		Env.netflow.ExecuteOperation(first);
		Env.netflow.ExecuteOperation(second);
		Env.netflow.ExecuteOperation(third);
		Assert.Equal(new[] { "first" }, started);

		first.Succeed();
		Assert.Equal(new[] { "first", "second" }, started);
		second.Succeed();
		third.Succeed();
		Assert.Equal(new[] { "first", "second", "third" }, started);
		Assert.False(Env.netflow.HasOngoingOperation());
	}
}
