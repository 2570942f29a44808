/*
 * Splash sequence. Start sizes the logo and copy textures to the screen, begins loading the
 * GameAndUI scene additively, and activates transformRig after 2 seconds. Update then fades both
 * textures at 1 alpha per second. Logo1 then plays the rig animation and the sound, and from 3 s
 * polls every 0.5 s until a UiManager instance exists. When it does, the title screen is added and
 * this object is destroyed.
 */
using UnityEngine;

public class LogoAnimation : MonoBehaviour {
    public AudioClip sfxSectionGames;
    public GameObject transformRig;
    public GUITexture logo;
    public GUITexture copy;

    void Start() {
        FlurryAnalytics.sInstance.TrackEvent("LogoAnimation:Start", true);

        // The banner keeps a 768:128 ratio. A 640-wide screen gives 640 × about 106.7, widths
        // above 1024 are capped at 1024 × about 170.7, and widths from 768 to 1024 keep 768 × 128.
        float imgWidth = 768.0f;
        float imgHeight = 128.0f;

        if(Screen.width < 768) {
            imgHeight = (float)Screen.width / imgWidth * imgHeight;
            imgWidth = Screen.width;
        }
        else if(Screen.width > 1024) {
            imgHeight = 1024.0f / imgWidth * imgHeight;
            imgWidth = 1024.0f;
        }

        // Integer division before the float conversion: a 1136-high screen gives -568.
        float copyY = -Screen.height / 2;

        copy.pixelInset = new Rect(-imgWidth / 2.0f, copyY, imgWidth, imgHeight);
        // The logo is a square as wide as the banner, centred on the texture's position.
        logo.pixelInset = new Rect(-imgWidth / 2.0f, -imgWidth / 2.0f, imgWidth, imgWidth);
        transformRig.SetActive(false);
        Invoke("Logo0Fadeout", 2.0f);

        Application.LoadLevelAdditiveAsync((int)SCENE_ENUM.GameAndUI);
    }

    void Logo0Fadeout() {
        transformRig.SetActive(true);
    }

    void Update() {
        // transformRig is inactive until Logo0Fadeout runs at 2 s, so the fade waits for it.
        // Hiding the logo afterwards stops Logo1 from running twice.
        if(transformRig.activeSelf && logo.gameObject.activeSelf) {
            Color t = logo.color;
            t.a -= 1.0f * Time.deltaTime;
            if(t.a <= 0.0f) {
                logo.gameObject.SetActive(false);
                copy.gameObject.SetActive(false);
                Logo1();
            }
            else {
                logo.color = t;
                copy.color = t;
            }
        }
    }

    void Logo1() {
        transformRig.animation.Play();
        Invoke("PlaySfx", 0.5f);

        InvokeRepeating("IsLoaded", 3.0f, 0.5f);
    }

    void PlaySfx() {
        audio.PlayOneShot(sfxSectionGames);
    }

    void IsLoaded() {
        if(UiManager.sInstance != null) {
            FlurryAnalytics.sInstance.EndEvent("LogoAnimation:Start", null);
            CancelInvoke("IsLoaded");
            UiManager.AddScreen("GuiTitle", string.Empty, true, false);
            Destroy(gameObject);
        }
    }
}
