/*
 * Works out which scheduled patches are active at a given moment, returning each with its content,
 * its groups and a time window merged from its timings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Game;

public class PatchingSchedule<TPatchContent>
{
	[XmlArray("overrides"), XmlArrayItem("override")]
    public List<Patch<TPatchContent>> patches;

    /// <summary>
    /// Result item pairing a patch's content and groups with the window found around the queried
    /// time.
    /// </summary>
    public struct OngoingPatch
    {
        public TPatchContent patchContent;
        public TimeRange timeRange;
        public string[] groups;

        public OngoingPatch(TPatchContent patch, TimeRange timeRange, string[] groups)
        {
            this.patchContent = patch;
            this.timeRange = timeRange;
            this.groups = groups;
        }
    }

    /// <summary>
    /// For each patch, the ranges its timings report near the time are sorted by start. A
    /// zero-length range at the time then grows by folding in, through Expand, each range that
    /// intersects it. Only patches whose merged span exceeds zero are returned, in schedule order.
    /// </summary>
    public List<OngoingPatch> GetOngoingPatches(DateTime time)
    {
        List<OngoingPatch> result = new List<OngoingPatch>();
        for (int i = 0; i < patches.Count; ++i)
        {
            Patch<TPatchContent> override_ = patches[i];
            List<TimeRange> ranges = new List<TimeRange>();

            for (int j = 0; j < override_.timings.Count; ++j)
            {
                Timing timing = override_.timings[j];
                TimeRange timingRange = timing.GetCloseRange(time);
                if(timingRange != null)
                {
                    ranges.Add(timingRange);
                }
            }
            ranges.Sort((x, y) => (x.start < y.start) ? -1 : ((x.start > y.start) ? 1 : 0));
            TimeRange approxRange = new TimeRange(time, TimeSpan.Zero);
            for (int j = 0; j < ranges.Count; ++j)
            {
                
                TimeRange range = ranges[j];
                if (range.Intersects(approxRange))
                {
                    approxRange.Expand(range);
                }
            }
            if (approxRange.span > TimeSpan.Zero)
            {
                result.Add(new OngoingPatch(override_.patchContent, approxRange, override_.groups));
            }
        }
        return result;
    }

    public class Patch<TPatchContent>
    {
        [XmlArray("timings"), XmlArrayItem("timing")]
        public List<Timing> timings;
        public TPatchContent patchContent;
        public string[] groups;
    }
}
