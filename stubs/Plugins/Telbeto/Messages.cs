// Stand-in for the Telbeto request messages (CustomGameServerMessageMessage, the leaderboard and attribute messages): each one ends unsucceeded, not connected.
using System.Collections.Generic;
namespace zenmetor.Telbeto
{
	/// <summary>
	/// A request to the backend. complete turns true when its outcome arrives (from Telbeto.Think);
	/// here that outcome is always a failure, so succeeded stays false.
	/// </summary>
	public abstract class TelbetoMessage
	{
		internal bool cancelled;

		public bool complete { get; private set; }

		public bool succeeded { get; private set; }

		internal virtual void Fail()
		{
			complete = true;
			succeeded = false;
		}

		internal void Reopen()
		{
			complete = false;
			succeeded = false;
			cancelled = false;
		}
	}

	/// <summary>A custom game-server command. Its response, set when it completes, says NOT_CONNECTED.</summary>
	public class CustomGameServerMessageMessage : TelbetoMessage
	{
		readonly Telbeto client;
		readonly System.Action<CustomGameServerMessageMessage> onResponse;

		internal CustomGameServerMessageMessage(Telbeto client, System.Action<CustomGameServerMessageMessage> onResponse)
		{
			this.client = client;
			this.onResponse = onResponse;
		}

		/// <summary>Null until the message completes.</summary>
		public CustomGameServerMessageResponse response { get; private set; }

		internal override void Fail()
		{
			response = new CustomGameServerMessageResponse
			{
				payload = null,
				errorType = ErrorType.NOT_CONNECTED,
				description = "NOT_CONNECTED: the Telbeto stand-in reaches no server"
			};
			base.Fail();
		}

		/// <summary>Sends again: the message is pending once more and fails again at the next Think.</summary>
		public void Resend()
		{
			Reopen();
			response = null;
			client.FailLater(this, () => { if (onResponse != null) onResponse(this); });
		}

		/// <summary>A pending message then never completes; a completed one keeps its outcome.</summary>
		public void Cancel()
		{
			cancelled = true;
		}
	}

	/// <summary>The answer of a custom game-server command. The game rewrites description and errorType.</summary>
	public class CustomGameServerMessageResponse
	{
		public object payload;
		public string description;
		public ErrorType errorType;
	}

	public class GetLeaderboardEntriesMessage : TelbetoMessage
	{
		public List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

		internal GetLeaderboardEntriesMessage()
		{
		}
	}

	public class GetLeaderboardEntriesByRankRangeMessage : TelbetoMessage
	{
		public List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

		internal GetLeaderboardEntriesByRankRangeMessage()
		{
		}
	}

	/// <summary>A player's place on a leaderboard.</summary>
	public class LeaderboardEntry
	{
		public long rank;
		public long value;
		public PlayerInfo playerInfo;
	}

	public class DeleteAllAttributesMessage : TelbetoMessage
	{
		internal DeleteAllAttributesMessage()
		{
		}
	}
}
