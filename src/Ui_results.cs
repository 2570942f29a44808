/*
 * Sets up the post-game results screen. Start hides the three backgrounds, shows only the selected
 * character and the Google Play button, and schedules a leaderboard load two seconds later. The BG
 * coroutine picks a background by aspect ratio and hides every leaderboard slot, and the load
 * callback then fills slots with the top scores. The public Update methods each write one value
 * into their text mesh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Ui_results : MonoBehaviour
{
    public TextMesh isHighScoreText;
    public TextMesh scoreText;
    public TextMesh totalScoreText;
    public TextMesh gemText;
    public TextMesh zombiesText;
    public GameObject bg_640X960;
    public GameObject bg_768X1024;
    public GameObject bg_691X1229;
	
	public GameObject[] characters;
	
	public Camera igorCam;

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

	// Use this for initialization
	public void Start ()
	{
		GemProductManager.sInstance.GetProducts();
		
        bg_640X960.SetActive(false);
        bg_768X1024.SetActive(false);
        bg_691X1229.SetActive(false);
        StartCoroutine("BG");

		for (int a = 0; a < characters.Length; ++a)
		{
			// Only the character whose index equals the user's character id stays active; an id
			// outside the array leaves none active.
			characters[a].SetActive(a == User.sInstance.GetCharacterId());	
		}

		btnGameCenter.SetActive(false);
        btnGooglePlay.SetActive(true);
        btnGameCircle.SetActive(false);
		
		// Loading after two seconds means the slots are filled after BG has hidden them at the end
		// of the first frame.
		Invoke("LoadLB", 2.0f);
		System.GC.Collect();
	}
	
    IEnumerator BG()
    {
        yield return new WaitForEndOfFrame();

        // Approximate matches choose the background: for example, 0.75 selects 768X1024 and 0.5625
        // selects 691X1229. Any ratio not listed falls back to 640X960.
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
		// The handler detaches itself, so one load request fills the slots once.
		GPGManager.loadScoresSucceededEvent -= OnLeaderboardScoresLoaded;
		// Unity's overloaded equality makes this false once the component is destroyed.
		if (this != null)
		{
			if (slot_lb != null)
			{
				// Only the first slot_lb.Length scores are shown; for example, 10 scores with 5
				// slots fill slots 0 to 4. The rank, score and name arrays must be at least as
				// long as slot_lb.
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
	
	public void UpdateIsHighScore(bool isHigh)
    {
        isHighScoreText.gameObject.SetActive(isHigh);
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

    public void UpdateTotalScore(int score)
    {
        totalScoreText.text = score.ToString();
    }

    void OnDestroy()
    {
        // Detaching here covers a destroy that happens before the scores arrive.
        GPGManager.loadScoresSucceededEvent -= OnLeaderboardScoresLoaded;
    }

    string FormatName(string inName)
    {
        // Names longer than eight characters are cut to eight plus a dot, so "Zombieslayer"
        // becomes "Zombiesl."; a name of exactly eight characters is unchanged.
        if (inName.Length > 8)
        {
            inName = inName.Substring(0, 8);
            inName += ".";
        }
        return inName;
    }
}
