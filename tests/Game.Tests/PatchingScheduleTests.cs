/*
 * Checks PatchingSchedule's time matching on plain string patches with no groups.
 * GetOngoingPatches returns, in schedule order, each patch that has a timing covering the given
 * moment.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class PatchingScheduleTests
{
	static PatchingSchedule<string>.Patch<string> Patch(string content, params Timing[] timings)
	{
		return new PatchingSchedule<string>.Patch<string>() { patchContent = content, timings = new List<Timing>(timings), groups = new string[0] };
	}

	[Fact]
	public void A_patch_applies_only_while_one_of_its_timings_covers_the_time()
	{
		PatchingSchedule<string> schedule = new PatchingSchedule<string>() { patches = new List<PatchingSchedule<string>.Patch<string>>() };
		schedule.patches.Add(Patch("sale", new Timing() { strStart = "2026-12-01 00:00:00", strEnd = "2026-12-31 00:00:00" }));
		schedule.patches.Add(Patch("old", new Timing() { strStart = "2020-01-01 00:00:00", strEnd = "2020-02-01 00:00:00" }));
		// The weekly timing repeats its two-hour window every week, so the first query time at
		// 11:00 falls inside it, while the later query at 9:00 falls outside it and outside both
		// fixed ranges.
		schedule.patches.Add(Patch("weekly", new Timing() { strStart = "2026-01-05 10:00:00", strEnd = "2026-01-05 12:00:00", period = Timing.Period.Week }));

		List<PatchingSchedule<string>.OngoingPatch> now = schedule.GetOngoingPatches(new DateTime(2026, 12, 14, 11, 0, 0, DateTimeKind.Utc));

		Assert.Equal(new[] { "sale", "weekly" }, now.ConvertAll(p => p.patchContent).ToArray());
		Assert.Empty(schedule.GetOngoingPatches(new DateTime(2027, 1, 5, 9, 0, 0, DateTimeKind.Utc)));
	}
}
