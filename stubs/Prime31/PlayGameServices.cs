// Stand-in for the Google Play Games services plug-in (PlayGameServices / GPGManager) that the
// game calls. This is a plain stand-in written from the game's calls, not that product's code.
// The player is never signed in: authenticate() reports a failure and everything else does
// nothing.

using System;
using System.Collections.Generic;

public enum GPGToastPlacement
{
    BOTTOM_CENTER
}

public enum GPGLeaderboardTimeScope
{
    AllTime,
    Week,
    Today
}

public class GPGScore
{
    public long rank;
    public string formattedScore;
    public string displayName;
}

public static class PlayGameServices
{
    public static void enableDebugLog(bool shouldEnable)
    {
    }

    public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset)
    {
    }

    public static void setAchievementToastSettings(GPGToastPlacement placement, int offset)
    {
    }

    public static void authenticate()
    {
        GPGManager.raiseAuthenticationFailed("sign-in unavailable");
    }

    public static bool isSignedIn()
    {
        return false;
    }

    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
    }

    public static void submitScore(string leaderboardId, long score)
    {
    }

    public static void showLeaderboards()
    {
    }

    public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial)
    {
    }
}

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
    public static event Action<string> authenticationFailedEvent;
    public static event Action<List<GPGScore>> loadScoresSucceededEvent;

    internal static void raiseAuthenticationFailed(string reason)
    {
        Action<string> handler = authenticationFailedEvent;
        if (handler != null)
        {
            handler(reason);
        }
    }
}
