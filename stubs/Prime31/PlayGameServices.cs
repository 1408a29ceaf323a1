// Stand-in for Prime31's Google Play Game Services plug-in (PlayGameServices, GPGManager, GPGAchievementMetadata, GPGToastPlacement), written for Full Blast from its callers; not Prime31's code.
using System;
using System.Collections.Generic;

public enum GPGToastPlacement { Bottom }

/// <summary>An achievement as the service reports it: unlocked ones have progress 100.</summary>
public class GPGAchievementMetadata
{
	public string achievementId;
	public float progress;
}

/// <summary>The service's events, raised by PlayGameServices as its calls complete.</summary>
public static class GPGManager
{
#pragma warning disable 0414	// authenticationFailedEvent is subscribed to but never raised: signing in never fails here
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, string> submitScoreFailedEvent;
#pragma warning restore 0414

	internal static void RaiseAuthenticationSucceeded(string playerId) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId); }
	internal static void RaiseUserSignedOut() { if (userSignedOutEvent != null) userSignedOutEvent(); }
	internal static void RaiseUnlockAchievementSucceeded(string id, bool newlyUnlocked) { if (unlockAchievementSucceededEvent != null) unlockAchievementSucceededEvent(id, newlyUnlocked); }
	internal static void RaiseUnlockAchievementFailed(string id, string error) { if (unlockAchievementFailedEvent != null) unlockAchievementFailedEvent(id, error); }
	internal static void RaiseSubmitScoreFailed(string id, string error) { if (submitScoreFailedEvent != null) submitScoreFailedEvent(id, error); }

	internal static void ClearEvents()
	{
		authenticationSucceededEvent = null;
		authenticationFailedEvent = null;
		userSignedOutEvent = null;
		unlockAchievementSucceededEvent = null;
		unlockAchievementFailedEvent = null;
		submitScoreFailedEvent = null;
	}
}

/// <summary>Play Games with one local player, not the real service: signing in always succeeds
/// (its event is raised before the call returns); unlocked achievements and the best score of
/// each leaderboard are kept in memory for the process, and the show* screens print them.</summary>
public static class PlayGameServices
{
	const string PlayerId = "LocalPlayer";

	static bool signedIn;
	static readonly List<string> unlocked = new List<string>();
	static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

	/// <summary>Signs out, forgets achievements and scores and drops the event subscribers
	/// (for a fresh run; call it before building a new world).</summary>
	public static void Reset()
	{
		signedIn = false;
		unlocked.Clear();
		bestScores.Clear();
		GPGManager.ClearEvents();
	}

	public static void authenticate()
	{
		signedIn = true;
		Console.WriteLine("[PlayGames] Signed in as " + PlayerId);
		GPGManager.RaiseAuthenticationSucceeded(PlayerId);
	}

	public static void signOut()
	{
		signedIn = false;
		Console.WriteLine("[PlayGames] Signed out");
		GPGManager.RaiseUserSignedOut();
	}

	public static bool isSignedIn() { return signedIn; }

	/// <summary>Where the "achievement unlocked" toast would show; nothing is drawn.</summary>
	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset) { }

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!signedIn) { GPGManager.RaiseUnlockAchievementFailed(achievementId, "not signed in"); return; }
		bool newlyUnlocked = !unlocked.Contains(achievementId);
		if (newlyUnlocked)
		{
			unlocked.Add(achievementId);
			Console.WriteLine("[PlayGames] Achievement unlocked: " + achievementId);
		}
		GPGManager.RaiseUnlockAchievementSucceeded(achievementId, newlyUnlocked);
	}

	/// <summary>The achievements the service knows of: those unlocked, at progress 100.</summary>
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
		foreach (string id in unlocked) list.Add(new GPGAchievementMetadata { achievementId = id, progress = 100f });
		return list;
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if (!signedIn) { GPGManager.RaiseSubmitScoreFailed(leaderboardId, "not signed in"); return; }
		long best;
		if (!bestScores.TryGetValue(leaderboardId, out best) || score > best) bestScores[leaderboardId] = score;
		Console.WriteLine("[PlayGames] Score submitted to " + leaderboardId + ": " + score);
	}

	public static void showAchievements()
	{
		if (unlocked.Count == 0) Console.WriteLine("[PlayGames] Achievements: none unlocked");
		foreach (string id in unlocked) Console.WriteLine("[PlayGames] Achievement " + id + ": unlocked");
	}

	public static void showLeaderboards()
	{
		if (bestScores.Count == 0) Console.WriteLine("[PlayGames] Leaderboards: no scores");
		foreach (KeyValuePair<string, long> entry in bestScores) Console.WriteLine("[PlayGames] Leaderboard " + entry.Key + ": " + entry.Value);
	}
}
