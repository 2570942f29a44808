using UnityEngine;
using Xunit;

/// <summary>
/// Game scripts' rules that rest on the engine's physics, animation and audio, each set up
/// alone: the clown's fall off a blasted ball, a mount's way back to its running clip and the
/// music's cross-fade.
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

        // the same track asked for again mid-fade: the track it was leaving stops
        music.FadeIn("Game");
        Host.Run(0.5f);
        music.FadeIn("Game");
        Host.Run(0.1f);
        Assert.False(menu.isPlaying);
    }
}
