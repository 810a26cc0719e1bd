using System.Collections;

namespace Cult.AppDriver
{
	/// <summary>
	/// 無料クリスタルの広告（AppDriver のリワード広告）で得た報酬を受け取る．
	/// 報酬は広告側からゲームサーバーへ直接付くので，ユーザーデータを取り直して反映する．
	/// </summary>
	public class RewardChecker
	{
		private static RewardChecker inst = null;

		/// <summary>
		/// 無料クリスタルの広告が AppDriver でなければ null（受け取るものがない）
		/// </summary>
		public static RewardChecker Inst
		{
			get
			{
				// This is checked on every access, so the advertising setting in master data
				// decides each time, even once an instance is cached.
				if (Common.masterData.GetDataAdvertise(AdInfo.OFFERWALL).usePluginAndroid != (int)PluginSelect.AppDriver)
				{
					return null;
				}
				return inst ?? (inst = new RewardChecker());
			}
		}

		public IEnumerator CheckReward()
		{
			int id = Common.instance.gameAPI.GetServerUserData();
			while (Common.instance.gameAPI.IsLoading)
			{
				yield return 0;
			}
			// The result code is taken but not examined; the refreshed user data is the point of
			// the call.
			Common.instance.gameAPI.PopResultCode(id);
		}
	}
}
