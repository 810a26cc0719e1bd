// Stand-in for the Noah ad SDK wrapper Cult.Noah.CultNoah (outside SDK): shows no ads; records the calls and the banner state.
using System.Collections.Generic;

namespace Cult.Noah
{
	public class CultNoah
	{
		static CultNoah instance;

		public static CultNoah Instance
		{
			get
			{
				if (instance == null) instance = new CultNoah();
				return instance;
			}
		}

		public readonly List<string> calls = new List<string>();
		public bool bannerShown;
		// オファーウォールが使えるか（既定は使えない．テストが立てる）
		public bool offerFlag;

		public void OpenBanner()
		{
			calls.Add("OpenBanner");
			bannerShown = true;
		}

		public void CloseBanner()
		{
			calls.Add("CloseBanner");
			bannerShown = false;
		}

		public bool GetOfferFlag()
		{
			calls.Add("GetOfferFlag");
			return offerFlag;
		}

		public void OpenOfferList()
		{
			calls.Add("OpenOfferList");
		}
	}
}
