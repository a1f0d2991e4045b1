/*
 * A time interval stored as a start and a non-negative length. It offers inclusive containment and
 * overlap tests, and a merge that grows the range to cover another one.
 */
using System;


	public class TimeRange
	{
		#region constructors
		public TimeRange(DateTime start, TimeSpan span){
			this.start = start;
			this.span = span;
		}

		public TimeRange(DateTime start, DateTime end){
			// The arguments may come in either order; start gets the earlier one.
			this.start = start<=end?start:end;
			span = start<=end?end-start:start-end;
		}
		#endregion


		#region functions		
		public bool Contains(DateTime time){
			if (start<=time &&
			    start+span>=time)
				return true;
			return false;
		}

		public bool Intersects(TimeRange range){
			if (start+span>=range.start &&
			    start<=range.start+range.span)
				return true;
			return false;
		}


		public void Expand(TimeRange range){
			// Takes the later end and the earlier start, so merging 1–2 with 4–5 gives 1–5, with
			// the gap included.
			DateTime end = 	start+span>range.start+range.span?start+span:range.start+range.span;
			start = start<range.start?start:range.start;
			span =end-start;
		}

		#endregion
		
		
		#region Variables

		public DateTime start;
		
		public TimeSpan span;
		#endregion
	};
