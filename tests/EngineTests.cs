using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The engine stand-in running the game's scripts as Unity 4 would: life cycle, Invoke,
/// coroutines, SendMessage, Instantiate, finding objects, preferences, physics, animation and
/// audio, each seen through a script of the game.
/// </summary>
public class EngineTests
{
    static User NewUser()
    {
        Host.Reset();
        PlayerPrefs.path = Game.NewPrefsFile();
        User user = new GameObject("User").AddComponent<User>();
        Host.Frame();
        return user;
    }

    static T Make<T>(string name, params System.Type[] extra) where T : Component
    {
        GameObject go = new GameObject(name);
        foreach (System.Type t in extra)
        {
            go.AddComponent(t);
        }
        return go.AddComponent<T>();
    }

    [Fact]
    public void EnableSubscribesAndDisableUnsubscribesTheBalanceCounter()
    {
        User user = NewUser();
        GameObject counter = new GameObject("coins");
        TextMesh text = counter.AddComponent<TextMesh>();
        counter.SetActive(false);
        UiCoinShopPress press = counter.AddComponent<UiCoinShopPress>();
        press.coinsTxt = text;
        Host.Frame();
        Assert.Equal(string.Empty, text.text);

        counter.SetActive(true);
        Host.Frame();
        Assert.Equal("2000", text.text);
        user.SetGems(5);
        Assert.Equal("5", text.text);

        counter.SetActive(false);
        user.SetGems(7);
        Assert.Equal("5", text.text);
        counter.SetActive(true);
        user.SetGems(9);
        Assert.Equal("9", text.text);

        Object.Destroy(counter);
        Assert.True(press != null);
        Host.Frame();
        Assert.True(press == null);
        user.SetGems(11);
        Assert.Equal("9", text.text);
    }

    [Fact]
    public void UpdateRunsEachFrameByDeltaTimeOnlyWhileActive()
    {
        Host.Reset();
        Test_Camerascroll scroll = Make<Test_Camerascroll>("scroll");
        Host.Run(1.0f);
        Assert.InRange(scroll.transform.position.z, 48.0f, 50.1f);

        scroll.gameObject.SetActive(false);
        Host.Run(1.0f);
        Assert.InRange(scroll.transform.position.z, 48.0f, 50.1f);

        Time.timeScale = 0.5f;
        scroll.gameObject.SetActive(true);
        Host.Run(1.0f);
        Assert.InRange(scroll.transform.position.z, 72.0f, 75.1f);
    }

    [Fact]
    public void ScoreCheckpointsRepeatEveryThreeSecondsOfGameTimeUntilStopped()
    {
        User user = NewUser();
        user.ResetGameStats();
        user.GetGameStats().IncrementScore(100);
        user.GetGameStats().IncrementGems(30);
        user.StartScoreCheckPoints();
        Host.Run(2.9f);
        Assert.False(CodeStage.AntiCheat.PlayerPrefsObscured.HasKey("errorScore"));
        Host.Run(0.2f);
        Assert.Equal(130, CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("errorScore", 0));

        user.GetGameStats().IncrementScore(100);
        Time.timeScale = 0.0f;
        Host.Run(6.0f);
        Assert.Equal(130, CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("errorScore", 0));
        Time.timeScale = 1.0f;
        Host.Run(3.0f);
        Assert.Equal(230, CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("errorScore", 0));

        user.StopScoreCheckPoints();
        Assert.False(CodeStage.AntiCheat.PlayerPrefsObscured.HasKey("errorScore"));
        Host.Run(3.5f);
        Assert.False(CodeStage.AntiCheat.PlayerPrefsObscured.HasKey("errorScore"));
    }

    [Fact]
    public void ProgressSavedOnQuitIsSeenByTheNextStart()
    {
        User user = NewUser();
        string prefs = PlayerPrefs.path;
        Assert.Equal(2000, user.GetGems());
        Assert.Equal(200, user.GetItemCount("Grenade"));
        Assert.Equal(1, user.GetItemCount("Character0"));
        Assert.Equal(1, user.GetLevel());
        user.SetGems(1234);
        Assert.True(user.RecordScore(500));
        Application.Quit();

        Host.Reset();
        PlayerPrefs.path = prefs;
        user = new GameObject("User").AddComponent<User>();
        Host.Frame();
        Assert.Equal(1234, user.GetGems());
        Assert.Equal(500, user.GetHighScore(-1));
        Assert.Equal(500, user.GetHighScore(0));
        Assert.False(user.RecordScore(400));
    }
}
