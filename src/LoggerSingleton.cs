using UnityEngine;

/// <summary>
/// One named logger per type: messages go to the engine's log prefixed with the logger's name.
/// </summary>
public class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
{
	static T instance;
	static string loggerName = typeof(T).Name;

	public static T Instance
	{
		get
		{
			if (instance == null) instance = new T();
			return instance;
		}
	}

	public static void SetLoggerName(string name)
	{
		loggerName = name;
	}

	public static void Log(object message)
	{
		Debug.Log("[" + loggerName + "] " + message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning("[" + loggerName + "] " + message);
	}

	public static void LogError(object message)
	{
		Debug.LogError("[" + loggerName + "] " + message);
	}
}
