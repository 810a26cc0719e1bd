// Stand-in for the AppDriver reward-ad SDK wrapper Cult.AppDriver.CultAppDriver (outside SDK): shows no ad; counts the calls.
namespace Cult.AppDriver
{
	public static class CultAppDriver
	{
		public static int rewardAdOpenCount;

		public static void OpenRewardAd()
		{
			rewardAdOpenCount++;
		}
	}
}
