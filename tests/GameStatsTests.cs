using UnityEngine;
using Xunit;

/// <summary>
/// The run's scoring rules: distance to score with the zombie multiplier, the multiplier steps at
/// the user's numZombiesNextMultiplier, and the coin multiplier on gems.
/// </summary>
public class GameStatsTests
{
    static GameStats NewStats()
    {
        Host.Reset();
        PlayerPrefs.path = Game.NewPrefsFile();
        User user = new GameObject("User").AddComponent<User>();
        user.numZombiesNextMultiplier = new[] { 2, 3 };
        user.ResetGameStats();
        return user.GetGameStats();
    }

    [Fact]
    public void DistanceScoresWholeUnitsTimesTheMultiplierThatZombiesRaise()
    {
        GameStats stats = NewStats();
        stats.IncrementDistance(10.6f);
        Assert.Equal(10, stats.GetScore());

        stats.IncrementInsects();
        Assert.Equal(1, stats.GetMultiplier());
        stats.IncrementInsects();
        Assert.Equal(2, stats.GetMultiplier());
        Assert.Equal(0, stats.GetMultInsects());
        stats.IncrementDistance(5.0f);
        Assert.Equal(10 + 5 * 2, stats.GetScore());

        for (int i = 0; i < 3; i++)
        {
            stats.IncrementInsects();
        }
        Assert.Equal(3, stats.GetMultiplier());
        for (int i = 0; i < 10; i++)
        {
            stats.IncrementInsects();
        }
        Assert.Equal(3, stats.GetMultiplier());
        Assert.Equal(15, stats.GetInsects());

        stats.Stop();
        Assert.Equal(1, stats.GetMultiplier());
        Assert.False(stats.IsRunning());
    }

    [Fact]
    public void GemsAreCountedTimesTheCoinMultiplier()
    {
        GameStats stats = NewStats();
        stats.IncrementGems(3);
        stats.SetCoinMultiplier(2);
        stats.IncrementGems(3);
        Assert.Equal(9, stats.GetGems());
        stats.Reset();
        stats.IncrementGems(1);
        Assert.Equal(1, stats.GetGems());
    }
}
