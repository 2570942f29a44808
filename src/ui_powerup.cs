/*
 * Runs the donkey mount power-up button. Start shows the item count and texture, and
 * ActivatePowerUp mounts the player for a duration set by the upgrade level.
 */
using UnityEngine;

public class ui_powerup : MonoBehaviour {

    /// <summary>
    /// Indexed by upgrade level: level 0 lasts 10 seconds and level 5 lasts 22.5 seconds.
    /// </summary>
    public float[] duration = new float[]{10.0f, 12.5f, 15.0f, 17.5f, 20.0f, 22.5f};

    public GameObject powerUpButton;
    public GameObject powerUpAnimObject;
    public GameObject powerUpMesh;
    public GameObject powerUpHighlight;
    public Texture powerUpTexture;
    public Texture powerUpTextureZero;
    public TextMesh itemInventoryCountDisplay;

    public AnimationClip animButtonPress;

    void Start()
    {
        User user = User.sInstance;
        // Without a User the count defaults to 1, so the button shows as available.
        int donkeyCount = 1;
        if (user) donkeyCount = user.GetItemCount("Donkey");
        itemInventoryCountDisplay.text = donkeyCount.ToString();
        if (donkeyCount > 0)
        {
            powerUpMesh.renderer.material.mainTexture = powerUpTexture;
        }
        else
        {
            powerUpMesh.renderer.material.mainTexture = powerUpTextureZero;
        }
    }

    public void ActivatePowerUp()
    {
        ErController player = FindObjectOfType(typeof(ErController)) as ErController;
        User  user = User.sInstance;
        // With no User the duration stays -1 and is passed on unchanged.
        float powerUpDuration = -1;
        int donkeyCount = 1;
        if (user)
        {
            powerUpDuration = duration[user.GetItemUpgrade("Donkey")];
            donkeyCount = user.GetItemCount("Donkey");
        }        
        player.SetMount(true, ErController.MountType.kLight, powerUpDuration);
        powerUpHighlight.renderer.enabled = true;
        powerUpAnimObject.animation.Play(animButtonPress.name);
        itemInventoryCountDisplay.text = donkeyCount.ToString();
        // The empty texture is set after every activation, whatever count remains.
        powerUpMesh.renderer.material.mainTexture = powerUpTextureZero;
        ErController.onMountE += OnMount;
    }

    private void OnMount(ErController.MountType type, bool isMount)
    {
        // The handler removes itself after the first mount event, and only a dismount turns the
        // highlight off.
        if (!isMount)
        {
            powerUpHighlight.renderer.enabled = false;
        }

        ErController.onMountE -= OnMount;
    }
}
