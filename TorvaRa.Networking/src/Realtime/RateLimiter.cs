/*
 * Token bucket that starts full, with the constructor's tokenCount as its cap. HasTokens refills
 * one token per secondsPerToken of unscaled time, and ConsumeTokens subtracts tokens.
 */
using UnityEngine;

namespace TorvaRa.Networking.Realtime
{
	public class RateLimiter : IRateLimiter
	{
		private int maxTokens;
		private int tokenCount;
		private float secondsPerToken;
		private float lastTokenTime;

		public RateLimiter(int tokenCount, float secondsPerToken)
		{
			this.tokenCount = tokenCount;
			this.secondsPerToken = secondsPerToken;
			this.maxTokens = tokenCount;
			this.lastTokenTime = Time.unscaledTime;
		}

		public bool HasTokens()
		{
			float interval = secondsPerToken > 0f ? secondsPerToken : 1f;
			// Only whole intervals are added, and the leftover time is kept. With 0.5 s per token
			// and 1.3 s elapsed, 2 tokens are added and 0.3 s carries over.
			int tokens = (int)((Time.unscaledTime - lastTokenTime) / interval);
			if (tokens > 0)
			{
				tokenCount = Mathf.Min(tokenCount + tokens, maxTokens);
				lastTokenTime += tokens * interval;
			}
			return tokenCount > 0;
		}

		public void ConsumeTokens(int count)
		{
			tokenCount -= count;
		}
	}
}
