// Stand-in for the Google Play Games plug-in (PlayGameServices, GPGManager, GPGScore, GPGPlayerInfo,
// GPGLeaderboardTimeScope). No account is on this machine: the silent sign-in fails, authenticate()
// signs a local player in. Leaderboards and the cloud slots are kept in memory; callbacks come on a
// later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPGLeaderboardTimeScope {
	AllTime
}

public class GPGScore {
	public string playerId;
	public string displayName;
	public long value;
	/// <summary>
	/// The plain number here; Play Games gives the score as formatted for its board.
	/// </summary>
	public string formattedScore { get { return value.ToString(); } }
}

public class GPGPlayerInfo {
	public string playerId;
	public string name;
}

public static class GPGManager {
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;

	static GPGManager() {
		EngineLoop.Resetting += () => {
			authenticationSucceededEvent = null;
			authenticationFailedEvent = null;
			loadScoresSucceededEvent = null;
			loadScoresFailedEvent = null;
			submitScoreSucceededEvent = null;
			submitScoreFailedEvent = null;
			loadCloudDataForKeySucceededEvent = null;
		};
	}

	internal static void AuthenticationSucceeded(string id) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(id); }
	internal static void AuthenticationFailed(string error) { if (authenticationFailedEvent != null) authenticationFailedEvent(error); }
	internal static void LoadScoresSucceeded(List<GPGScore> scores) { if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(scores); }
	internal static void LoadScoresFailed(string board, string error) { if (loadScoresFailedEvent != null) loadScoresFailedEvent(board, error); }
	internal static void SubmitScoreSucceeded(string board, Dictionary<string, object> result) { if (submitScoreSucceededEvent != null) submitScoreSucceededEvent(board, result); }
	internal static void SubmitScoreFailed(string board, string error) { if (submitScoreFailedEvent != null) submitScoreFailedEvent(board, error); }
	internal static void LoadCloudDataSucceeded(int key, string data) { if (loadCloudDataForKeySucceededEvent != null) loadCloudDataForKeySucceededEvent(key, data); }
}

public static class PlayGameServices {
	static readonly GPGPlayerInfo localPlayer = new GPGPlayerInfo { playerId = "local-player", name = "You" };
	static readonly Dictionary<int, string> stateData = new Dictionary<int, string>();
	static bool signedIn;

	/// <summary>Each board's scores, one a player, best first.</summary>
	public static readonly Dictionary<string, List<GPGScore>> leaderboards = new Dictionary<string, List<GPGScore>>();
	/// <summary>The cloud slots, by key.</summary>
	public static readonly Dictionary<int, string> cloudData = new Dictionary<int, string>();

	static PlayGameServices() {
		EngineLoop.Resetting += () => {
			signedIn = false;
			stateData.Clear();
			leaderboards.Clear();
			cloudData.Clear();
		};
	}

	public static void attemptSilentAuthentication() {
		EngineLoop.Later(1, () => GPGManager.AuthenticationFailed("no account has signed in on this device"));
	}

	public static void authenticate() {
		EngineLoop.Later(1, () => {
			signedIn = true;
			Debug.Log("Play Games: signed in as " + localPlayer.name);
			GPGManager.AuthenticationSucceeded(localPlayer.playerId);
		});
	}

	public static bool isSignedIn() {
		return signedIn;
	}

	public static GPGPlayerInfo getLocalPlayerInfo() {
		return localPlayer;
	}

	/// <summary>A board keeps each player's best score.</summary>
	public static void submitScore(string leaderboardId, long score) {
		if (!signedIn) {
			EngineLoop.Later(1, () => GPGManager.SubmitScoreFailed(leaderboardId, "not signed in"));
			return;
		}
		List<GPGScore> board = Board(leaderboardId);
		GPGScore own = board.Find(s => s.playerId == localPlayer.playerId);
		if (own == null) {
			board.Add(new GPGScore { playerId = localPlayer.playerId, displayName = localPlayer.name, value = score });
		} else if (own.value < score) {
			own.value = score;
		}
		board.Sort((a, b) => b.value.CompareTo(a.value));
		EngineLoop.Later(1, () => GPGManager.SubmitScoreSucceeded(leaderboardId, new Dictionary<string, object> { { "score", score } }));
	}

	public static void setStateData(string data, int key) {
		stateData[key] = data;
	}

	public static void updateCloudDataForKey(int key, bool useRemoteDataForConflictResolution) {
		string data;
		if (signedIn && stateData.TryGetValue(key, out data)) {
			cloudData[key] = data;
		}
	}

	/// <summary>An empty slot answers nothing.</summary>
	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution) {
		string data;
		if (signedIn && cloudData.TryGetValue(key, out data)) {
			EngineLoop.Later(1, () => GPGManager.LoadCloudDataSucceeded(key, data));
		}
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope) {
		string text = "Play Games: leaderboard " + leaderboardId + ":";
		int rank = 1;
		foreach (GPGScore s in Board(leaderboardId)) {
			text += " " + rank++ + ". " + s.displayName + " " + s.formattedScore;
		}
		Debug.Log(text);
	}

	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow) {
		if (!signedIn) {
			EngineLoop.Later(1, () => GPGManager.LoadScoresFailed(leaderboardId, "not signed in"));
			return;
		}
		List<GPGScore> scores = new List<GPGScore>(Board(leaderboardId));
		EngineLoop.Later(1, () => GPGManager.LoadScoresSucceeded(scores));
	}

	/// <summary>
	/// Any id gets an empty board here; Play Games answers only for boards set up for the game.
	/// </summary>
	static List<GPGScore> Board(string leaderboardId) {
		List<GPGScore> board;
		if (!leaderboards.TryGetValue(leaderboardId, out board)) {
			board = new List<GPGScore>();
			leaderboards[leaderboardId] = board;
		}
		return board;
	}
}
