/*
 * Four log severities whose implicit values rise from debug to error.
 */
namespace zenmetor.Telbeto
{
	public enum LogLevel
	{
		LOG_LEVEL_DEBUG,
		LOG_LEVEL_INFO,
    	LOG_LEVEL_WARN,
    	LOG_LEVEL_ERROR,
	}
}
