/*
 * Rate limiter that always has tokens and ignores consumption.
 */
using UnityEngine;

namespace TorvaRa.Networking.Realtime
{
	public class UnlimitedRate : IRateLimiter
	{
		public UnlimitedRate()
		{}

		public bool HasTokens() { return true; }
		public void ConsumeTokens(int count) {}
	}
}
