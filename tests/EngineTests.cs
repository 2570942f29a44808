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

    [Fact]
    public void AClownStandingOnABallTakesItDownWhenBlastedAndFalls()
    {
        User user = NewUser();
        user.ResetGameStats();
        GameObject ball = new GameObject("ball");
        ball.layer = LayerMask.NameToLayer("Bump");
        ball.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        ErDestructable ballPart = ball.AddComponent<ErDestructable>();
        ballPart.isDestroyOnExplode = true;

        GameObject clown = new GameObject("clown");
        clown.tag = "insect";
        clown.transform.position = new Vector3(0, 1, 0);
        clown.AddComponent<BoxCollider>().isTrigger = true;
        clown.AddComponent<Rigidbody>();
        clown.AddComponent<Animation>();
        ErDestructable clownPart = clown.AddComponent<ErDestructable>();
        clownPart.isDestroyOnExplode = true;
        clownPart.explodeForce = 1.0f;
        ErClownOnBall onBall = clown.AddComponent<ErClownOnBall>();
        onBall.animation = clown.animation;
        onBall.layerMask = 1 << LayerMask.NameToLayer("Bump");
        ErMover mover = clown.AddComponent<ErMover>();
        Host.Frame();
        mover.speed = 5.0f;

        // An int is passed as an int: the OnCreate(float) receivers are not called with it.
        clown.SendMessage("OnCreate", 0, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(5.0f, mover.speed);
        clown.SendMessage("OnCreate", 0.0f, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(10.0f, mover.speed);
        mover.SetSpeed(0.0f);
        Host.Run(0.5f);
        Assert.True(clown.rigidbody.isKinematic);
        Assert.Equal(1.0f, clown.transform.position.y);

        GameObject blast = new GameObject("blast");
        ErExplosion explosion = blast.AddComponent<ErExplosion>();
        explosion.mask = 1 << 0;
        explosion.Radius = 3.0f;
        blast.transform.position = new Vector3(0, 1, -2);
        explosion.Explode();
        Assert.Equal(1, user.GetGameStats().GetInsects());
        Assert.False(ball.activeSelf);
        Assert.False(clown.collider.enabled);
        float y = clown.transform.position.y;
        Host.Run(0.2f);
        Assert.True(clown.transform.position.y < y - 10.0f);
    }

    [Fact]
    public void AMountStrafesThenGoesBackToItsQueuedRunningClip()
    {
        Host.Reset();
        PlayerPrefs.path = Game.NewPrefsFile();
        GameObject donkey = new GameObject("Donkey");
        donkey.AddComponent<Animation>();
        donkey.AddComponent<ErDonkeyController>();
        Host.Frame();
        donkey.SendMessage("Activated", SendMessageOptions.DontRequireReceiver);
        Assert.True(donkey.animation.IsPlaying("Donkey_Running"));
        donkey.SendMessage("StrafeLeft");
        Assert.True(donkey.animation.IsPlaying("Donkey_strafe_left"));
        Assert.False(donkey.animation.IsPlaying("Donkey_Running"));
        Host.Run(1.1f);
        Assert.False(donkey.animation.IsPlaying("Donkey_strafe_left"));
        Assert.True(donkey.animation.IsPlaying("Donkey_Running"));
        donkey.SendMessage("NoSuchMessage", SendMessageOptions.DontRequireReceiver);
    }

    [Fact]
    public void TheMusicCrossFadesOverASecondAndARestartedFadeStopsTheOldOne()
    {
        Game.ToTitle();
        MusicTrackManager music = MusicTrackManager.sInstance;
        AudioSource menu = music.transform.FindChild("Menu").audio;
        AudioSource game = music.transform.FindChild("Game").audio;
        Host.Run(2.1f);
        Assert.True(music.IsPlaying("Menu"));
        Assert.Equal(0.5f, menu.volume, 3);

        // Each step waits 0.02 s and adds a frame's time: at least a second, two at 60 frames.
        music.FadeIn("Game");
        Host.Run(1.0f);
        Assert.InRange(game.volume, 0.1f, 0.4f);
        Assert.InRange(menu.volume, 0.1f, 0.4f);
        music.FadeIn("Menu");
        Host.Run(2.1f);
        Assert.True(music.IsPlaying("Menu"));
        Assert.Equal(0.5f, menu.volume, 3);
        Assert.False(game.isPlaying);
        Assert.True(menu.isPlaying);
    }
}
