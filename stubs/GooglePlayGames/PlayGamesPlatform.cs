// Stand-in for Google Play Games (GooglePlayGames): sign-in never succeeds; achievements and saved games answer failure.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;

		private static PlayGamesPlatform _instance;
		private static PlayGamesClientConfiguration _configuration;

		private ISavedGameClient _savedGame = new SavedGameClient();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
					_instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			_configuration = configuration;
		}

		/// <summary>
		/// Activate here only returns the shared instance, while the Google Play Games plugin also
		/// makes that instance the active Social platform.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public ISavedGameClient SavedGame
		{
			get { return _savedGame; }
		}

		/// <summary>
		/// This stub refuses every increment and calls back with false, whereas the plugin sends
		/// the steps to the service for a signed-in player.
		/// </summary>
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (DebugLogEnabled)
				UnityEngine.Debug.Log("PlayGamesPlatform: not signed in, increment of " + achievementID + " refused");
			if (callback != null)
				callback(false);
		}

		/// <summary>
		/// Without a signed-in player the service has no progress: no steps, not unlocked.
		/// </summary>
		public Achievement GetAchievement(string achievementId)
		{
			return new Achievement();
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork
	}

	public class Achievement
	{
		public int CurrentSteps;
		public bool IsUnlocked;
	}

	public class PlayGamesClientConfiguration
	{
		public bool SavedGamesEnabled;

		public class Builder
		{
			private bool _savedGames;

			public Builder EnableSavedGames()
			{
				_savedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				PlayGamesClientConfiguration c = new PlayGamesClientConfiguration();
				c.SavedGamesEnabled = _savedGames;
				return c;
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success,
		AuthenticationError
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime
	}

	public interface ISavedGameMetadata
	{
	}

	public class SavedGameMetadataUpdate
	{
		public TimeSpan? UpdatedPlayedTime;
		public string UpdatedDescription;

		public class Builder
		{
			private SavedGameMetadataUpdate _update = new SavedGameMetadataUpdate();

			public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
			{
				_update.UpdatedPlayedTime = playedTime;
				return this;
			}

			public Builder WithUpdatedDescription(string description)
			{
				_update.UpdatedDescription = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return _update;
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void Delete(ISavedGameMetadata metadata);
	}

	// Every request fails for want of a signed-in player.
	internal class SavedGameClient : ISavedGameClient
	{
		/// <summary>
		/// Opening a saved game always answers AuthenticationError with no metadata here, where the
		/// plugin opens the file and resolves conflicts.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback(SavedGameRequestStatus.AuthenticationError, null);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback(SavedGameRequestStatus.AuthenticationError, metadata);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			completedCallback(SavedGameRequestStatus.AuthenticationError, null);
		}

		/// <summary>
		/// Delete does nothing in this stub, while the plugin removes the saved game from the
		/// service.
		/// </summary>
		public void Delete(ISavedGameMetadata metadata)
		{
		}
	}
}
