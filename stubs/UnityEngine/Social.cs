// Stand-in for the Unity engine (UnityEngine): the social platform front; no player ever signs in, every report fails.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState
	{
		Online = 0,
		OnlineAndAway = 1,
		OnlineAndBusy = 2,
		Offline = 3,
		Playing = 4
	}

	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);

		bool authenticated { get; }

		string id { get; }

		string userName { get; }

		UserState state { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private sealed class OfflineUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("Social: sign-in is not available");
				if (callback != null)
				{
					// Sign-in always fails here, whereas the engine's default local platform signs
					// in a placeholder user.
					callback(false);
				}
			}

			public bool authenticated
			{
				get { return false; }
			}

			public string id
			{
				get { return "0"; }
			}

			public string userName
			{
				get { return ""; }
			}

			public UserState state
			{
				get { return UserState.Offline; }
			}
		}

		private static readonly ILocalUser _localUser = new OfflineUser();

		public static ILocalUser localUser
		{
			get { return _localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Social: no achievements screen without sign-in");
		}
	}
}
