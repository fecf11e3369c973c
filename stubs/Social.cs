/*
 * Stand-in for Unity's Social API and its Game Center platform, a sign-in service that is not
 * available here: nobody is ever signed in, and every callback answers false.
 */
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today, Week, AllTime }

	public class LocalUser
	{
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback) { callback(false); }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope) { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();
		public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
	}
}
