/*
 * Boots the game from one persistent object. Awake picks the "A" or "B" data postfix, starts the
 * platform, Facebook, scene, ad and analytics services, numbers every level and runs save-data
 * migrations. Start then unlocks the first level, sends the player to the play or level-select
 * scene, and sets up banners and first-run tracking. Level numbers and package indexes written by
 * InitLevelNumber are read by GetLastLevelNumber, OnChangedItem and PackageInfo, so numbering must
 * happen before them. Saved progress lives in DataContainer<Data.Root> records, which are changed
 * in place and persisted with SaveContext, while run-wide flags use PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using BMCommon;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;

public class Director : SingletonMonoBehaviour<Director>
{
	/// <summary>
	/// Clip that BGMSetting plays as background music.
	/// </summary>
	string bgmName = "bg_maintheme";
	/// <summary>
	/// Set in Awake from the TextMeshEx component on this same GameObject and exposed statically to
	/// other code.
	/// </summary>
	public static TextMeshEx textMeshEx;
	/// <summary>
	/// clearCount and isOpenSpin are static, so they survive scene changes; Start resets them to 0
	/// and false.
	/// </summary>
	public static int clearCount = 0;
	public static bool isOpenSpin = false;
	protected override void Awake()
	{
		Input.multiTouchEnabled = false;

		// The postfix is set before InitLevelNumber and DataMigration in this method read
		// DataContainer<Data.Root>.Data. A unique index below 1 selects "A" and any other value
		// selects "B".
		var tUniqueIndex = BMTool.GetUniqueIndex(2);
		if(tUniqueIndex < 1)
			DataContainer<Data.Root>.SetPostfix("A");
		else
			DataContainer<Data.Root>.SetPostfix("B");

		PriveLio.Platform.Init ();

		// Initialize the Facebook SDK
		if (FB.IsInitialized) {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		} else {
			// Start Facebook through it
			FB.Init( () => {
				FB.ActivateApp();
			});
		}

		// Scene changes use the "Delay" transition over 0.6 seconds, with the Android escape event
		// enabled.
		Scene.TransitionName = "Delay";
		Scene.SceneChangeTime = 0.6f;
		Scene.EnableAndroidEscapeEvent = true;

		Application.targetFrameRate = 60;

		string privateDataKey = "_private";
		string privateDataUrl = "http://playtomic.example:3000/";
		// The private-data key is the app ID with "_private" appended.
		Playtomic.Initialize(BMPlatform.appID, BMPlatform.appID + privateDataKey, privateDataUrl);

		// Numbering is done in Awake, so level numbers and package indexes are ready before Start
		// routes the player or any coin callback reads them.
		InitLevelNumber();

		// Subscribed here and removed in OnApplicationQuit. The handler is static, so it holds no
		// reference to this instance.
		Firebase.Messaging.FirebaseMessaging.TokenReceived += OnFIRTokenReceived;
		RewardVideoAd.Init ();
		textMeshEx = this.gameObject.GetComponent<TextMeshEx> ();
		// Migration runs last in Awake, after levels are numbered and before Start reads the first
		// package's lock and clear state.
		DataMigration ();
	}

	static bool sendTokenToAppsFlyer = false;
	/// <summary>
	/// Passes each new push token to the debug log, an analytics event and AppsFlyer's
	/// uninstall-token update.
	/// </summary>
	static void OnFIRTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token) {
		Debugger.Log("devicetoken:" + token.Token);
		DWATTHelper.logEvent("devicetoken", token.Token);
  		AppsFlyer.updateServerUninstallToken (token.Token);
	}

	void Start()
	{
		// Terms are shown only when the system language is Korean and they have not been agreed
		// yet. The rest of Start runs either way.
		if(Application.systemLanguage == SystemLanguage.Korean && !BMTerms.IsTermsAgree())
			BMTerms.ShowTerms();

		clearCount = 0;
		isOpenSpin = false;
		SetMaxChannelForClip();
		Handheld.StopActivityIndicator();
		DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "OUT");

		Wallet.itemChangedCallback += OnChangedItem;

		// isFirstPlay is set to true and saved on the first Start, so this block runs once per
		// save.
		if(DataContainer<Data.Root>.Data.userdata.record.isFirstPlay == false)
		{
			DataContainer<Data.Root>.Data.userdata.record.isFirstPlay = true;
			DataContainer<Data.Root>.Data.userdata.SaveContext();
		}

		// The first package and its first level are forced unlocked, so a fresh save always has
		// something to play. Each record is saved through its own SaveContext.
		if ( DataContainer<Data.Root>.Data.packages[0].record.locked )
		{
			DataContainer<Data.Root>.Data.packages[0].record.locked = false;
			DataContainer<Data.Root>.Data.packages[0].SaveContext();

			DataContainer<Data.Root>.Data.packages[0].levels[0].record.locked = false;
			DataContainer<Data.Root>.Data.packages[0].levels[0].SaveContext();
		}

		object[]param = new object[]{false, false};
		// A player who has not cleared the very first level goes straight into it, with editing
		// off and no extra moves, instead of the level list. Only the LevelScene path starts the
		// background music here.
		if(DataContainer<Data.Root>.Data.packages[0].levels[0].record.isClear == false)
		{
			DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[0];
			DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.packages[0].levels[0];

			Dictionary<string, object> levelData = new Dictionary<string, object>();
			levelData.Add("isEdit", false);
			levelData.Add("addMoveCount", 0);
			Scene.ChangeTo("PlayScene", levelData);
		}
		else
		{
			BGMSetting();
			Scene.ChangeTo("LevelScene", param);
		}

		// Banners are created only when UncleBill.IsRich is false and the wallet holds no "adfree"
		// item. On a first run, AdManager.SkipInterstitial is also called with 180.
		if(UncleBill.IsRich == false && Wallet.GetItemCount("adfree") <= 0)
		{
			BannerCreate();
			if(BMPlatform.isFirstRun)
				AdManager.SkipInterstitial(180);
		}

		// The first run saves the UTC start time with the invariant culture, so later runs parse
		// it the same way on any device locale.
		if(BMPlatform.isFirstRun) {
			PlayerPrefs.SetString ("first_run_time", DateTime.UtcNow.ToString (System.Globalization.CultureInfo.InvariantCulture));
			PlayerPrefs.Save ();
		} else {
			var first_run_time = PlayerPrefs.GetString ("first_run_time", string.Empty);
			if (!string.IsNullOrEmpty (first_run_time)) {
				var firstRunTime = DateTime.Parse (first_run_time, System.Globalization.CultureInfo.InvariantCulture);
				var currentTime = DateTime.UtcNow;
				// Elapsed days are truncated to whole days. For example, 1.7 days gives 1 and
				// sends af_d1, and 2.3 days gives 2 and sends af_d2. Any launch within those
				// windows sends the event, and other intervals send nothing.
				var intervalDays = (int)(currentTime - firstRunTime).TotalDays;
				if (intervalDays == 1)
					AppsFlyer.trackRichEvent ("af_d1", new Dictionary<string, string> { { "af_d1", "1" } });
				else if (intervalDays == 2)
					AppsFlyer.trackRichEvent ("af_d2", new Dictionary<string, string> { { "af_d2", "1" } });
			}
		}

		// Pool warm-up starts after the scene change has been requested.
		StartCoroutine ("CoWarmUpLevel");
	}

	/// <summary>
	/// Warms up "Level" pool items with counts 5, 10, … 40. It yields after each call, so the eight
	/// calls are spread over eight frames.
	/// </summary>
	IEnumerator CoWarmUpLevel()
	{
		for(int i = 0; i < 8; ++i)
		{
			BMPool.WarmUpItem("Level", 5 * (i + 1));
			yield return null;
		}
	}

	/// <summary>
	/// Gives every level a zero-based levelNumber that keeps counting across packages in array
	/// order, and stores each package's array position in index. For example, if package 0 has 20
	/// levels, package 1's first level gets 20.
	/// </summary>
	public static void InitLevelNumber()
	{
		int levelCount = 0;
		for(int iPackage = 0; iPackage < DataContainer<Data.Root>.Data.packages.Length; iPackage++)
		{
			DataContainer<Data.Root>.Data.packages[iPackage].index = iPackage;
			for(int iLevel = 0; iLevel < DataContainer<Data.Root> .Data.packages[iPackage].levels.Length; iLevel++)
			{
				DataContainer<Data.Root>.Data.packages[iPackage].levels[iLevel].levelNumber = levelCount;
				levelCount++;
			}
		}
	}

	/// <summary>
	/// Runs three independent migrations on every Awake. Each is guarded so that, once applied,
	/// later launches do not apply it again.
	/// </summary>
	void DataMigration()
	{
		// For installs from 1.0.1 or 1.0.2 where entry 18 of package 2 is unlocked, entries 16 and
		// 17 that are not cleared are marked unlocked and cleared with three stars. Their best
		// score is set to the third starScore value.
		if(Profile.InstallVersion == "1.0.1" || Profile.InstallVersion == "1.0.2")
		{
			if(DataContainer<Data.Root>.Data.packages[2].levels[18].record.locked == false)
			{
				if(DataContainer<Data.Root>.Data.packages[2].levels[17].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.packages[2].levels[17].record.locked = false;
					DataContainer<Data.Root>.Data.packages[2].levels[17].record.isClear = true;
					DataContainer<Data.Root>.Data.packages[2].levels[17].record.starCount = 3;
					DataContainer<Data.Root>.Data.packages[2].levels[17].record.bestScore = DataContainer<Data.Root>.Data.packages[2].levels[17].boardCondition.starScore[2];
				}
				if(DataContainer<Data.Root>.Data.packages[2].levels[16].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.packages[2].levels[16].record.locked = false;
					DataContainer<Data.Root>.Data.packages[2].levels[16].record.isClear = true;
					DataContainer<Data.Root>.Data.packages[2].levels[16].record.starCount = 3;
					DataContainer<Data.Root>.Data.packages[2].levels[16].record.bestScore = DataContainer<Data.Root>.Data.packages[2].levels[16].boardCondition.starScore[2];
				}
			}
		}

		// Installs scoring below 10008 (version 1.0.8) gain nine times their coins once, ending at
		// ten times the balance: 50 coins gain 450 to reach 500. An unparsable version scores -1
		// and also qualifies. The PlayerPrefs flag blocks a second payout.
		bool isLowVersion = GetVersionScore(Profile.InstallVersion) < 10008;
		if(isLowVersion && PlayerPrefs.GetInt("CoinDataMigration", 0) == 0)
		{
			var coinValue = Wallet.GetItemCount("coin");
			Wallet.Gain("coin", coinValue * 9, "DATAMIGRATION");
			Wallet.Save();

			PlayerPrefs.SetInt("CoinDataMigration", 1);
			PlayerPrefs.Save();
		}

		// The holiday-pack flags are cleared whenever the stored year differs from the current
		// year. This includes the first launch, when the default -1 is read.
		if(PlayerPrefs.GetInt("HOLLYDAY_YEAR", -1) != DateTime.Today.Year)
		{
			DataContainer<Data.Root>.Data.userdata.record.isOpendHolidayPack = false;
			DataContainer<Data.Root>.Data.userdata.record.isBuyHolidayPack = false;
			DataContainer<Data.Root>.Data.userdata.SaveContext();

			PlayerPrefs.SetInt("HOLLYDAY_YEAR", DateTime.Today.Year);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Packs major, minor and patch into one comparable int, computed as major*10000 + minor*100 +
	/// patch, so "1.2.3" gives 10203. Parts after the third are ignored. Fewer than three parts, or
	/// any part that is not an integer, gives -1.
	/// </summary>
	public static int GetVersionScore(string versionText)
	{
		int[] numbers = new int[3];
		var versionDigits = versionText.Split('.');

		var versionScore = -1;
		if( (versionDigits.Length >= 3) 
		   && int.TryParse(versionDigits[0], out numbers[0])
		&& int.TryParse(versionDigits[1], out numbers[1]) 
		&& int.TryParse(versionDigits[2], out numbers[2]))
		{
			versionScore = ( numbers[0] * 10000 ) + ( numbers[1] * 100 ) + ( numbers[2] );
		}

		return versionScore;
	}

	/// <summary>
	/// With BGM enabled, the theme is started only if it is not already playing, so repeated calls
	/// do not restart the track. With BGM disabled, StopBGM is called instead.
	/// </summary>
	public void BGMSetting()
	{
		if(BMSoundHelper.EnableBGM)
		{
			if(BMSoundHelper.IsPlaying(bgmName) == false)
				BMSoundHelper.PlayBGM(bgmName);
		}	
		else
			BMSoundHelper.StopBGM(0, true, 0.5f);
	}

	/// <summary>
	/// Caps how many copies of each listed clip can play at once, for example five of "bubble_pop1"
	/// and one of "reward_get". warnOnSkip is switched off first.
	/// </summary>
	void SetMaxChannelForClip()
	{
		BMSound.Instance.warnOnSkip = false;
		BMSoundHelper.SetMaxChannelForClip("bubble_pop1", 5);
		BMSoundHelper.SetMaxChannelForClip("bubble_fall", 3);
		BMSoundHelper.SetMaxChannelForClip("54_common fill", 3);
		BMSoundHelper.SetMaxChannelForClip("clear_bubbles1", 2);
		BMSoundHelper.SetMaxChannelForClip("clear_bubbles2", 2);
		BMSoundHelper.SetMaxChannelForClip("clear_bubbles3", 2);
		BMSoundHelper.SetMaxChannelForClip("clear_bubbles4", 2);
		BMSoundHelper.SetMaxChannelForClip("clear_bubbles5", 2);
		BMSoundHelper.SetMaxChannelForClip("clear_bubbles6", 2);
		BMSoundHelper.SetMaxChannelForClip("common_getcoin", 5);
		BMSoundHelper.SetMaxChannelForClip("reward_get", 1);
	}

	/// <summary>
	/// Wallet callback for every item change. It removes the banner once UncleBill.IsRich is true
	/// and logs two one-time coin events, clearing and saving each event's flag after it fires.
	/// </summary>
	void OnChangedItem(InventoryItem item, int count)
	{
		if ( PriveLio.Store.UncleBill.IsRich )
			BannerDestroy();
	
		// 처음으로 코인이 부족해 보여질 때 (이전에 플레이어가 보유한 코인이 부족)
		if(DataContainer<Data.Root>.Data.userdata.record.isFirstCoinPoor 
			&& item.id.Equals("coin") && count < 0 && Wallet.GetItemCount("coin") < 100)
		{
			// Fires while isFirstCoinPoor is set, on a coin change with a negative count, when the
			// wallet then reads under 100 coins. The level reported is the 1-based value from
			// GetLastLevelNumber.
			DWATTHelper.logEvent("FirstCoinPoor", 
			                  string.Format("Level_{0}", GetLastLevelNumber()), 
			                  PriveLio.Wallet.GetItemCount("coin"));
			
			DataContainer<Data.Root>.Data.userdata.record.isFirstCoinPoor = false;
			DataContainer<Data.Root>.Data.userdata.SaveContext();
		}
		
		// 처음으로 코인을 사용했을 때 구매 유무와 상관없이
		if(DataContainer<Data.Root>.Data.userdata.record.isFirstUseCoin && item.id.Equals("coin") && count < 0)
		{
			// Uses the current level's 1-based number when a level is set, so levelNumber 19 is
			// reported as "Level_20". Otherwise it falls back to the furthest unlocked level.
			var currentLevelNum = DataContainer<Data.Root>.Data.currentLevel == null ?
				GetLastLevelNumber() : DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1;

			DWATTHelper.logEvent("FirstUseCoin", 
			                  string.Format("Level_{0}", currentLevelNum));
			
			DataContainer<Data.Root>.Data.userdata.record.isFirstUseCoin = false;
			DataContainer<Data.Root>.Data.userdata.SaveContext();
		}
	}

	/// <summary>
	/// Takes the last unlocked package in array order, then the last unlocked level inside it, and
	/// returns that level's levelNumber plus one. The result is 0 if that package has no unlocked
	/// level.
	/// </summary>
	public static int GetLastLevelNumber()
	{
		Data.Package tPackage = null;
		for(int i=0, length=DataContainer<Data.Root>.Data.packages.Length; i<length; ++i)
		{
			if(!DataContainer<Data.Root>.Data.packages[i].record.locked)
				tPackage = DataContainer<Data.Root>.Data.packages[i];
		}

		int levelNum = 0;
		for(int i=0; i<tPackage.levels.Length; ++i) {
			if(!tPackage.levels[i].record.locked)
				levelNum = tPackage.levels[i].levelNumber + 1;
		}

		return levelNum;
	}
	
	public static void BannerCreate()
	{
		AdManager.Run(273);
	}
	
	public static void BannerDestroy()
	{
		AdManager.Stop();
	}	
	
	/// <summary>
	/// Registers the alarm each time the app is paused.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
			BunnyPopAlarm.RegisterAlarm();
	}
	
	/// <summary>
	/// On quit, registers the alarm again, unsubscribes the token handler and disposes the default
	/// Firebase app.
	/// </summary>
	void OnApplicationQuit()
	{
		BunnyPopAlarm.RegisterAlarm();
		Firebase.Messaging.FirebaseMessaging.TokenReceived -= OnFIRTokenReceived;
		Firebase.FirebaseApp.DefaultInstance.Dispose();
	}
}
