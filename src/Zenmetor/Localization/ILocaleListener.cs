/*
 * Callback contract that receives the new locale string when the locale changes.
 */
namespace Zenmetor.Localization
{
	public interface ILocaleListener
	{
		void HandleLocaleChanged(string locale);
	}
}
