/*
 * Three ways to handle a failed request: discard it, hold and resend, or fix and resend.
 */
namespace zenmetor.Telbeto
{
	public enum ErrorAction
	{
		DISCARD,
		HOLD_AND_RESEND,
		FIX_AND_RESEND
    }
}
