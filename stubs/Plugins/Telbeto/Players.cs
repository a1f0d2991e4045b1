// Stand-in for the Telbeto player records (PlayerInfo, PlayerAndAttributes, PlayerAttribute) as the game reads them.
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class PlayerInfo
	{
		public string playerId;
		public string nickName;
	}

	public class PlayerAttribute
	{
		public string name;
		public string value;
	}

	/// <summary>One player of a login conflict with the attributes that were asked about.</summary>
	public class PlayerAndAttributes
	{
		public PlayerInfo playerInfo;
		public List<PlayerAttribute> attributes = new List<PlayerAttribute>();
	}
}
