// Stand-in for the PartyTrack analytics SDK wrapper Cult.PartyTrack.CultPartyTrack (outside SDK): sends nothing; records the payments it is told of.
using System.Collections.Generic;

namespace Cult.PartyTrack
{
	public static class CultPartyTrack
	{
		public class Payment
		{
			public string item;
			public int count;
			public string currency;
			public int price;
		}

		public static readonly List<Payment> payments = new List<Payment>();

		public static void SendPayment(string item, int count, string currency, int price)
		{
			Payment p = new Payment();
			p.item = item;
			p.count = count;
			p.currency = currency;
			p.price = price;
			payments.Add(p);
		}
	}
}
