// Stand-in for the Amazon GameCircle leaderboards client (AGSLeaderboardsClient) that the game
// calls. This is a plain stand-in written from the game's calls, not that product's code.
// There is no GameCircle here, so the overlay never opens.

public static class AGSLeaderboardsClient
{
    public static void ShowLeaderboardsOverlay()
    {
    }
}
