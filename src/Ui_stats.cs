/*
 * Shows the in-game stats panel with leaderboard slots. Start hides the three backgrounds, hides
 * the restart, paused and shop controls unless isInGame is set, shows only the Google Play button
 * and requests leaderboard scores at once. The BG coroutine picks a background by aspect ratio and
 * hides every slot, and the load callback fills slots with the top scores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ui_stats : MonoBehaviour
{
    public GameObject restartButton;
    public GameObject shopButton;
    public GameObject pausedLabel;
    public TextMesh scoreText;
    public TextMesh gemText;
    public TextMesh zombiesText;
    public GameObject bg_640X960;
    public GameObject bg_768X1024;
    public GameObject bg_691X1229;

    public GameObject[] slot_lb;
    public TextMesh[] slot_lb_score;
    public TextMesh[] slot_lb_name;
    public TextMesh[] slot_lb_rank;

    public GameObject btnGameCenter;
    public GameObject btnGameCircle;
    public GameObject btnGooglePlay;

    public TextMesh gameCircleScoreTxt;

    public Renderer backGroundRenderer;
    public Renderer rankingsRibbonRenderer;

    /// <summary>
    /// When false, Start hides the restart button, the paused label and the shop button.
    /// </summary>
    public bool isInGame = false;

    public Animation introAnim;
    public AnimationClip introAnimClip;

	// Use this for initialization
	public void Start ()
	{
        bg_640X960.SetActive(false);
        bg_768X1024.SetActive(false);
        bg_691X1229.SetActive(false);
        StartCoroutine("BG");

        if (!isInGame)
        {
            restartButton.SetActive(false);
            pausedLabel.SetActive(false);
            shopButton.SetActive(false);
        }

		btnGameCenter.SetActive(false);
        btnGooglePlay.SetActive(true);
        btnGameCircle.SetActive(false);

        // The load starts during Start, while BG hides the slots only at the end of the frame.
        LoadLB();
	}

    IEnumerator BG()
    {
        yield return new WaitForEndOfFrame();

        // Approximate ratio matches choose the background: 0.6666667 and 0.6 both select 640X960,
        // and 0.625 selects 768X1024. Any ratio not listed falls back to 640X960.
        if (Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.6666667f))
        {
            bg_640X960.SetActive(true);
        }
        else if (Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.75f))
        {
            bg_768X1024.SetActive(true);
        }
        else if (Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.5633803f))
        {
            bg_691X1229.SetActive(true);
        }
        else if (Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.5625f) ||
                Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.5620609f))
        {
            bg_691X1229.SetActive(true);
        }
        else if (Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.625f))
        {
            bg_768X1024.SetActive(true);
        }
        else if (Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.5859375f))
        {
            bg_640X960.SetActive(true);
        }
        else if (Mathf.Approximately(IosCameraSelector.sAspectRatio, 0.6f))
        {
            bg_640X960.SetActive(true);
        }
        else
        {
            bg_640X960.SetActive(true);
        }

        foreach (GameObject slot in slot_lb)
        {
            slot.SetActive(false);
        }
    }

    void LoadLB()
    {
        if (PlayGameServices.isSignedIn())
        {
            GPGManager.loadScoresSucceededEvent += OnLeaderboardScoresLoaded;
            PlayGameServices.loadScoresForLeaderboard(User.GetGooglePlayLeaderboardId(User.sInstance.GetCharacterId()), GPGLeaderboardTimeScope.AllTime, false);
        }
    }
	
	void OnLeaderboardScoresLoaded( List<GPGScore> scores )
	{
		// Detaching first means one load request is handled once.
		GPGManager.loadScoresSucceededEvent -= OnLeaderboardScoresLoaded;
		// This is false once Unity has destroyed the component, so a callback after destruction
		// changes nothing.
		if (this != null)
		{
			if (slot_lb != null)
			{
				// Scores beyond slot_lb.Length are dropped; for example, 7 scores with 5 slots
				// show only the first 5. The rank, score and name arrays need at least as many
				// entries as slot_lb.
				for (int a = 0; a < scores.Count; ++a)
				{
					if (a < slot_lb.Length)
					{
						slot_lb[a].SetActive(true);
						slot_lb_rank[a].text = scores[a].rank.ToString();
						slot_lb_score[a].text = scores[a].formattedScore;
						slot_lb_name[a].text = FormatName(scores[a].displayName);
					}    
				}
			}
		}
    }

    string FormatName(string inName)
    {
        // Long names become their first eight characters plus a dot, so a 12-character name shows
        // as 9 characters.
        if (inName.Length > 8)
        {
            inName = inName.Substring(0, 8);
            inName += ".";
        }
        return inName;
    }

    void OnDestroy()
    {
        // Removing the handler here keeps a later scores event from reaching a destroyed panel.
        GPGManager.loadScoresSucceededEvent -= OnLeaderboardScoresLoaded;
    }
	
	public void UpdateScore(int score)
    {
        scoreText.text = score.ToString();
    }

    public void UpdateGems(int gems)
    {
        gemText.text = gems.ToString();
    }

    public void UpdateZombies(int zombies)
    {
        zombiesText.text = zombies.ToString();
    }
}
