/// <summary>
/// Logger singleton that passes "GlobalLogger" to SetLoggerName when it is constructed.
/// </summary>
public class GlobalLogger : LoggerSingleton<GlobalLogger>
{
	public GlobalLogger ()
	{	
		SetLoggerName ("GlobalLogger");
	}
}
