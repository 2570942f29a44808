/*
 * Draws an immediate-mode debug panel while isHidden is false. It shows the player's level,
 * multiplier, grenade count and gems, and offers buttons to wipe prefs, fire the first three
 * achievements, add cash or gems, and restart the game at a chosen chunk bag. Picking a bag stores
 * a start index on User, returns both chunk holders' parts to ErChunkManager's pool, and reloads
 * the InGame scene; ErChunkManager.Restart reads that index.
 */
using UnityEngine;
using CodeStage.AntiCheat;

public class DebugUI : MonoBehaviour {
    public bool isHidden = true;

	/// <summary>
	/// OnGUI can run more than once per frame, and a GUI.Button call returns true only in the pass
	/// where the click lands, so each action fires once per click.
	/// </summary>
	void OnGUI () {
        if (!isHidden) {
            float x = 10.0f;
            float x2 = 100f;
            if (GUI.Button(new Rect(x, 5.0f, 80.0f, 80.0f), "CLOSE"))
            {
                isHidden = true;
            }

            GUI.Label(new Rect(x2 + 10.0f, x, 100.0f, 60.0f), "Level: " + User.sInstance.GetLevel());
            GUI.Label(new Rect(x2 + 120.0f, x, 100.0f, 60.0f), "Multiplier: " + User.sInstance.GetMultiplier());
            GUI.Label(new Rect(x2 + 230.0f, x, 100.0f, 60.0f), "Grenades: " + User.sInstance.GetItemCount("Grenade"));
            GUI.Label(new Rect(x2 + 340.0f, x, 100.0f, 60.0f), "Gems: " + User.sInstance.GetGems());

            // From here on x serves as the vertical coordinate of the current button row, 40 units
            // below the labels.
            x += 40;
            if (GUI.Button(new Rect(x2 + 10f, x, 80.0f, 80.0f), "Reset All"))
            {
                User.sInstance.DeleteAllPlayerPrefs();
            }

            if (Achievement.sInstance)
            {
                // Each achievement button shows only while its quest pref key is absent.
                if (!PlayerPrefs.HasKey("mistrt0") && GUI.Button(new Rect(x2 + 100f, x, 80.0f, 80.0f), "Achieve 1"))
                {
                    Achievement.sInstance.Achieve(0);
                }
                if (!PlayerPrefs.HasKey("mistrt1") && GUI.Button(new Rect(x2 + 180f, x, 80.0f, 80.0f), "Achieve 2"))
                {
                    Achievement.sInstance.Achieve(1);
                }
                if (!PlayerPrefs.HasKey("mistrt2") && GUI.Button(new Rect(x2 + 260f, x, 80.0f, 80.0f), "Achieve 3"))
                {
                    Achievement.sInstance.Achieve(2);
                }
            }
            if (GUI.Button(new Rect(x2 + 240f, x, 80.0f, 80.0f), "+10Cash"))
            {
                User.sInstance.SetCash(User.sInstance.GetCash() + 10);
            }
            if (GUI.Button(new Rect(x2 + 340f, x, 80.0f, 80.0f), "+1000Coins"))
            {
                User.sInstance.SetGems(User.sInstance.GetGems() + 1000);
            }
            // Bag buttons start 90 units lower in two columns 210 apart, and the row moves down 45
            // after every second button: i=0 is left, i=1 is right, then i=2 opens a new row.
            x += 90.0f;
            int i = 0;
            foreach (ErBagInfo bagInfo in ErChunkManager.sInstance.bags)
            {
                if (GUI.Button(new Rect(x2 + 10.0f + 210 * (i % 2), x, 200f, 40f), bagInfo.bag.name))
                {
                    UiManager.RemoveScreen(name);
                    // Button i stores i - 1. The first bag's button therefore stores -1, which
                    // Restart and NextChunk treat as no chosen start bag, and the fourth bag's
                    // button stores 2.
                    User.sStartBagIdx = i - 1;
                    ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_A"));
                    ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_B"));

                    AndroidBridge.ShowLoading("Loading...", string.Empty);
                    MountManager.sInstance.OnGameLevelExit();
                    Application.LoadLevel("InGame");
                    isHidden = true;
                    // Leaving the loop keeps any later button in this pass from starting a second
                    // load.
                    break;
                }
                i++;
                if (i % 2 == 0)
                {
                    x += 45.0f;
                }
            }
        }
	}
}
