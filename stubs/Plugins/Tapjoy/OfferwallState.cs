// Stand-in for the Tapjoy plug-in's offer-wall states (Zenmetor.Tapjoy.OfferwallState).
namespace Zenmetor.Tapjoy
{
	public enum OfferwallState
	{
		Open,
		Closed,
		Failed
	}
}
