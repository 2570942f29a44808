using UnityEngine;
using System.Collections;

public class Ui_in_game : MonoBehaviour
{
	public int continueTime = 10;
	public GameObject[] uiAnimIcons;
	public GameObject[] uiAnimIconsText;
	public GameObject powerUpButton, powerUpAnimObject, powerUpMesh, powerUpHighlight;
	public GameObject coinMultiplierObject;
	public Texture powerUpTexture, powerUpTextureZero, coinMultiplierRunTexture;
	public TextMesh itemInventoryCountDisplay;
	public AnimationClip animButtonPress, animIconEnter, animIconScaleUp, animIconScaleDown;
	public GameObject tutMount;
	public Animation continueAnim;
	public AnimationClip continueAnimClip;
	public TextMesh countTxt;
	public TextMesh continueInvTxt;
	public TextMesh continueCostTxt;
	public TextMesh multiplierTxt;
	public float[] duration = new float[]{10,12.5f,15,17.5f,20,22.5f};
	public Renderer meterRenderer;
	public Transform meterPointer;
	public GameObject meter;
	public float meterUVSpeed = 0.3f;
	public TextMesh coinMultiplierTxt;
	public GameObject coinMultiplierButton;
	public GameObject meterVFX;
	private Vector3 meterVfxLocation;
	private Vector2 mUV;
	private float mDy;
	private int mCount, zombieMeterVfxCount=1;
	private float mLastMultiplier, iconScaleTime = 0.1f;
	private ErExplosion[] mZombieMeterVfx;
	private Vector3 mpos;
	
	void OnEnable() {
		ErController.onMountE += OnMount;
		ErController.onCrashE += OnCrash;
		User.onItemCount += OnInventoryChanged;
		ErController.onContinueE += OnContinue;
	}
	
	void OnDisable() {
		ErController.onMountE -= OnMount;
		ErController.onCrashE -= OnCrash;
		User.onItemCount -= OnInventoryChanged;
		ErController.onContinueE -= OnContinue;
	}
	
	void Start() {
		uiAnimIcons[uiAnimIcons.Length-2].SetActive(false);
		uiAnimIcons[uiAnimIcons.Length-3].SetActive(false);
		powerUpButton.SetActive(false);
		continueAnim.gameObject.SetActive(false);
		StartCoroutine("DisplayInterface");
		mUV = meterRenderer.material.GetTextureOffset("_MainTex");
		mDy = mUV.y;
		mpos.y = -0.58f;
		mLastMultiplier = User.sInstance.GetGameStats().GetMultiplier();
		multiplierTxt.text = string.Empty;
		UpdateZombies(0);
		if (User.sInstance.GetItemCount("CoinMultiplier")>0) { 
			Invoke("HideCoinMultiplier", 6);
			coinMultiplierTxt.text = User.sInstance.GetItemCount("CoinMultiplier").ToString(); 
		} else { 
			coinMultiplierButton.SetActive(false);
		}
		//for vfx
		mZombieMeterVfx = new ErExplosion[zombieMeterVfxCount];
		for (int i = 0; i<zombieMeterVfxCount; i++)
		{
		GameObject go = Instantiate(meterVFX) as GameObject;
		go.transform.position = meter.transform.position;
		mZombieMeterVfx[i] = go.GetComponent<ErExplosion>();
		}
		meterVfxLocation=meter.transform.position;
	}

	private void HideCoinMultiplier() {
		CancelInvoke("HideCoinMultiplier");
		coinMultiplierButton.SetActive(false);
	}
	
	IEnumerator DisplayInterface() {
		int i = 0;
		while(i < uiAnimIcons.Length-3) {
			yield return new WaitForSeconds(0.2f);
			uiAnimIcons[i].SetActive(true);
			uiAnimIcons[i].animation.Play(animIconEnter.name);
			i++;
		}
		Invoke("AnimatePause",5);
		Invoke("AnimateMount",4);
	}
	
	void AnimateMount() {
		powerUpButton.SetActive(true);
		uiAnimIcons[uiAnimIcons.Length-3].SetActive(true);
		uiAnimIcons[uiAnimIcons.Length-3].animation.Play(animIconEnter.name);
		if (PlayerPrefs.GetInt("saw_tutorial1")==1 && !PlayerPrefs.HasKey("used_donkey")) {
			GameObject go = Instantiate(tutMount) as GameObject;
			Destroy(go,3);
		}
	}
	
	void AnimatePause() {
		uiAnimIcons[uiAnimIcons.Length-2].SetActive(true);
		uiAnimIcons[uiAnimIcons.Length-2].animation.Play(animIconEnter.name);
	}
	
	void ShowStore() {
		UiManager.AddScreen("GuiShop");
	}
	
	void EnableGrenade() {
		ErController controller = FindObjectOfType(typeof(ErController)) as ErController;
		controller.EnableGrenade(true);
	}
	
	public void ShowHud(bool isShow) {
		uiAnimIcons[0].transform.parent.gameObject.SetActive(isShow);
		uiAnimIcons[1].transform.parent.gameObject.SetActive(isShow);
		uiAnimIcons[2].transform.parent.gameObject.SetActive(isShow);
		uiAnimIcons[5].transform.parent.gameObject.SetActive(isShow);
	}
	
	public void ShowPauseBtn(bool isShow) {
		uiAnimIcons[4].transform.parent.gameObject.SetActive(isShow);
	}
	
	public void ShowDonkeyBtn(bool isShow) {
		powerUpMesh.renderer.enabled = isShow;
	}
	
	public void UpdateScore(int score) {
		TextMesh textMesh = uiAnimIconsText[0].GetComponentInChildren<TextMesh>();
		
		if (textMesh) {
			string valueStr = score.ToString();

			if (valueStr.Length > 1) {
				valueStr = valueStr.Remove(valueStr.Length - 1);
				valueStr = valueStr.Insert(valueStr.Length, "0");
				uiAnimIconsText[0].GetComponentInChildren<TextMesh>().text = valueStr;
			}
		}
	}
	
	private float GetMeterRatio() {
		float f = 1;
		int i = User.sInstance.GetGameStats().GetMultiplier()-1;
		if (i<User.sInstance.numZombiesNextMultiplier.Length) {
			f = Mathf.Min(((float)User.sInstance.GetGameStats().GetMultInsects()/(float)User.sInstance.numZombiesNextMultiplier[i]),1);
		}
		return f;
	}
	
	public bool UpdateZombies(int num) {
		TextMesh textMesh = uiAnimIconsText[4].GetComponentInChildren<TextMesh>();
		if(textMesh) {
			uiAnimIconsText[4].GetComponentInChildren<TextMesh>().text = num.ToString();
			StartCoroutine("UpdateNumber", 4);
			
			int i = User.sInstance.GetGameStats().GetMultiplier()-1;
			if (i<User.sInstance.numZombiesNextMultiplier.Length) {
				if (User.sInstance.GetGameStats().GetMultiplier()==mLastMultiplier) {
					float f = GetMeterRatio();
					mDy = f*-0.5f;
					mpos.y = -0.58f+f*2.0886576f;
				}
			}
			return true;
		}
		return false;
	}
	
	void Update() {
		if (User.sInstance.GetGameStats().IsRunning()) {
			if (Mathf.Abs(mUV.y-mDy)>0.0001f) {
		    	mUV.y = Mathf.Lerp(mUV.y,mDy,Time.deltaTime*meterUVSpeed);
	  		  	meterRenderer.material.SetTextureOffset("_MainTex",mUV);
		  	} else if (User.sInstance.GetGameStats().GetMultiplier()!=mLastMultiplier) {				
				mLastMultiplier = User.sInstance.GetGameStats().GetMultiplier();
				if (User.sInstance.GetGameStats().GetMultiplier()>1)
				{
					if (mLastMultiplier==1) {
					 	multiplierTxt.text=string.Empty;
					} else {
					  multiplierTxt.text = "x"+User.sInstance.GetGameStats().GetMultiplier();
					}
					ZombieMeterVfx();
				}
				float f = GetMeterRatio();
				mUV.x = 0.6f+0.1f*(User.sInstance.GetGameStats().GetMultiplier()-1);
				mUV.y = mDy = f*-0.5f;
				mpos.y = -0.58f+f*2.036737f;
	  		  	meterRenderer.material.SetTextureOffset("_MainTex",mUV);
			}
		}
	}
	
	public bool UpdateBombs(int bombs) {
		TextMesh textMesh = uiAnimIconsText[1].GetComponentInChildren<TextMesh>();
		if(textMesh) {
			uiAnimIconsText[1].GetComponentInChildren<TextMesh>().text = bombs.ToString();
			StartCoroutine("UpdateNumber", 1);
			return true;
		}
		return false;
	}
	
	public bool UpdateGems(int gems) {
		TextMesh textMesh = uiAnimIconsText[2].GetComponentInChildren<TextMesh>();
		if(textMesh) {
			uiAnimIconsText[2].GetComponentInChildren<TextMesh>().text = gems.ToString();
			StartCoroutine("UpdateNumber", 2);
			return true;
		}
		return false;
	}
	
	public void UpdateDonkeys(int num) {
		itemInventoryCountDisplay.text = num.ToString();
		powerUpMesh.renderer.enabled = true;
		if(num > 0) 
			powerUpMesh.renderer.material.mainTexture = powerUpTexture;
		else 
			powerUpMesh.renderer.material.mainTexture = powerUpTextureZero;
		StartCoroutine("UpdateNumber", 3);
	}
	
	IEnumerator UpdateNumber(int inputAnimNumber) {
		uiAnimIconsText[inputAnimNumber].animation.Play(animIconScaleUp.name);
		yield return new WaitForSeconds(iconScaleTime);
		uiAnimIconsText[inputAnimNumber].animation.Play(animIconScaleDown.name);
	}
	
	public void Pause() {
		ErController controller = FindObjectOfType(typeof(ErController)) as ErController; 
		if(controller.GetIsRunning()) {
			uiAnimIcons[4].animation.Play(animButtonPress.name);
			controller.Pause(true);
			
			Invoke("ShowPause",.5f);
		}
	}

	void OnApplicationFocus(bool focusStatus) 
	{
#if UNITY_EDITOR
#else
#if UNITY_IPHONE || UNITY_ANDROID
		if(focusStatus) { 
			Time.timeScale = 1;
		} else {
			ErController controller = FindObjectOfType(typeof(ErController)) as ErController;
			if(controller.GetIsRunning()) {
				UiManager.AddScreen("GuiPaused", "skipAnim");
				controller.Pause(true);
			}
			Time.timeScale = 0;
		}
#endif		
#endif
	}

	private void ShowPause()
	{
		UiManager.AddScreen("GuiPaused");
	}
	
	public void CancelMedpack() {
		CancelInvoke("UpdateCount");
		ErController controller = FindObjectOfType(typeof(ErController)) as ErController; 
		if(controller != null) {
			controller.Fail();
		}
	}

	public void UseMedpack() {
		CancelInvoke("UpdateCount");
		ErController controller = FindObjectOfType(typeof(ErController)) as ErController; 
		if(controller != null) {
			controller.Continue();
			continueAnim.gameObject.SetActive(false);
		}
	}
	
	public void ActivatePowerUp(string inButtonName) {
		ErController controller = FindObjectOfType(typeof(ErController)) as ErController; 
		if (inButtonName == "coinMultiplier") {
			HideCoinMultiplier();
			if (User.sInstance.GetItemCount("CoinMultiplier")>0) { 
				User.sInstance.SetItemCount("CoinMultiplier",User.sInstance.GetItemCount("CoinMultiplier")-1);
				User.sInstance.GetGameStats().SetCoinMultiplier(2);
				coinMultiplierObject.renderer.material.mainTexture = coinMultiplierRunTexture;
				uiAnimIcons[2].animation.Play(); 
			}
		} else {
			if (!controller || controller.GetIsMounted()) return;
			if(controller) {
				controller.EnableGrenade(false);
				Invoke("EnableGrenade", 0.33f);
			}
			if(powerUpMesh.renderer.material.mainTexture == powerUpTexture && !powerUpHighlight.renderer.enabled) {
				User currentUser = User.sInstance;
				float t = -1;
				int count = 1;
				if(currentUser) {
				  t = duration[currentUser.GetItemUpgrade("Donkey")];
				  count = currentUser.GetItemCount("Donkey");
				  currentUser.SetItemCount("Donkey",count-1);
				}
				controller.SetMount(true, ErController.MountType.kLight, t);
				powerUpAnimObject.animation.Play(animButtonPress.name);
				itemInventoryCountDisplay.text = (count-1).ToString();
				powerUpMesh.renderer.material.mainTexture = powerUpTextureZero;
				FlurryAnalytics.sInstance.TrackEvent("Donkey Use", false);
			} 
		}
	}
	
	void OnCrash() {
		mUV.y = mDy = 0;
		mUV.x = 0.6f;
		meterRenderer.material.SetTextureOffset("_MainTex",mUV);
		multiplierTxt.text=string.Empty;
		if (PlayerPrefs.GetInt("saw_tutorial1")==1) { 
			ShowPauseBtn(false);
			ShowDonkeyBtn(false);
			mCount = continueTime;
			countTxt.text = mCount.ToString();
			InvokeRepeating("UpdateCount",1.5f,1);
			continueAnim.gameObject.SetActive(true);
			continueAnim.Play(continueAnimClip.name);
			continueInvTxt.text = User.sInstance.GetItemCount("Medpack").ToString();
			int cost;
			if (ErChunkManager.sInstance.GetTotalBags()<10) { cost = 1; } 
			else if (ErChunkManager.sInstance.GetTotalBags()<20) { cost = 2; } 
			else if (ErChunkManager.sInstance.GetTotalBags()<30) { cost = 3; } 
			else { cost = 5; }
			continueCostTxt.text = cost.ToString();
		}
	}

	void OnContinue() {
		ShowPauseBtn(true);
		ShowDonkeyBtn(true);
	}
	
	void OnInventoryChanged(string inName, int inAmount) {
		if (inName=="Medpack") { continueInvTxt.text = inAmount.ToString(); }			
	}
	
	
	void UpdateCount() {
		mCount--;
		if (mCount==-1) {
			CancelInvoke("UpdateCount");
			
			ErController controller = FindObjectOfType(typeof(ErController)) as ErController; 
			controller.Fail();
		} else {
			countTxt.text = mCount.ToString();
		}
	}

	void OnMount(ErController.MountType type, bool isMount) {
		if (isMount) {
			if (type==ErController.MountType.kHeavy) { return; }
			powerUpMesh.renderer.material.mainTexture = powerUpTextureZero;
		} else {
			int count = int.Parse(itemInventoryCountDisplay.text);
			if(count > 0) {
				powerUpMesh.renderer.material.mainTexture = powerUpTexture;
			} else {
				powerUpMesh.renderer.material.mainTexture = powerUpTextureZero;
			}
		}
	}

		public void ZombieMeterVfx()
	{
			
		foreach(ErExplosion vfx in mZombieMeterVfx)
		{
		  if(vfx.GetPtxSystem()==null || vfx.GetPtxSystem().isStopped)
		  {	
			vfx.transform.position = meterVfxLocation;
			vfx.Explode();
			break;
		  }
		}
	}
}
