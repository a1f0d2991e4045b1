// Stand-in for the SponsorPay offer plug-in: no network, so a reward query gets no answer and grants nothing.
public static class SponsorPay
{
	public static void QueryRewards()
	{
	}
}
