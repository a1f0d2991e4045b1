// Stand-in for the Telbeto transport (zenmetor.Telbeto.TelbetoClient): Connect reaches no address and reports the failure to Telbeto's log handler.
namespace zenmetor.Telbeto
{
	public class TelbetoClient
	{
		static TelbetoClient instance;

		TelbetoClient()
		{
		}

		public static TelbetoClient Instance
		{
			get
			{
				if (instance == null) instance = new TelbetoClient();
				return instance;
			}
		}

		/// <summary>Opens nothing: the client stays unconnected and says so as an error log line.</summary>
		public void Connect()
		{
			Telbeto.Instance.Log(LogLevel.LOG_LEVEL_ERROR, "Telbeto: cannot connect, this build reaches no server");
		}
	}
}
