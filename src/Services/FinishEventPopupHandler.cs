using Game;

namespace Services
{
	/// <summary>
	/// Told of each finished event before its summary is applied, it keeps what the popups after the
	/// race compare with: the event, its summary, and the player's level and tier before it.
	/// </summary>
	public class FinishEventPopupHandler
	{
		public StaticEventRef lastEvent;
		public EventSummary lastSummary;
		public int levelBefore;
		public int tierBefore;

		public void HandleFinishEvent(StaticEventRef evt, EventSummary summary)
		{
			lastEvent = evt;
			lastSummary = summary;
			levelBefore = Env.play.state.level;
			tierBefore = Env.play.info.GetCurrentTier();
		}
	}
}
