/*
 * Runs the level-clear popup. OnEnterPopup unpacks the level, score and flags, resets the widgets,
 * computes the reward-bar target and may grant a milestone box, then starts CoStarAnimation. That
 * coroutine reveals the stars and the best label; on a first clear, CoRewardAnimation then fills
 * the bar and may open the box through CoTresureAnimation. The claim and video buttons lead to the
 * coin-flight coroutines. isCloseable keeps every close path shut until a pending reward has been
 * animated, and isClaim blocks a second claim.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Binding;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class Clear2PopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Serialized Fields
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

    public tk2dSprite[] stars;
    public ParticleSystem[] particle;
    public TMPro.TextMeshPro score;
    public TMPro.TextMeshPro best;
    public TMPro.TextMeshPro levelNumber;
    public tk2dProgress progress;
    public TMPro.TextMeshPro coinText;
    public GameObject box;
    public GameObject top;
    public GameObject topCoinIcon;
    public GameObject[] coins;
    public Animator rewardbox;
    public GameObject rewardCoinRoot;
    public GameObject btnDoubleReward;
    public GameObject btnClaim;
    public GameObject btnClaim2;
    public TMPro.TextMeshPro rewardCoinText;
    public GameObject btnReward;
    public GameObject btnNext;
    public GameObject btnNext2;
    #endregion

    #region Field
    int coinCount = 0;
    public static string closeMessage;
    private Data.Level level;
    private ScoreInfo scoreInfo;
    private bool isFirstClear = false;
	/// <summary>
	/// False while a reward is pending or its coin animation is running. OnClickNext, OnClickClose,
	/// OnClickReplay and OnEscape all return early until it is true.
	/// </summary>
	private bool isCloseable = false;
	/// <summary>
	/// Set at the start of either coin animation, so later claim, double-reward or reward-video
	/// taps are ignored. OnEnterPopup resets it.
	/// </summary>
	private bool isClaim = false;
	private bool isEdit = false;
    /// <summary>
    /// Bar target after this clear, from 0 to 100. Exactly 100 means a reward-box milestone was
    /// reached.
    /// </summary>
    private float progressPercent;
    #endregion

    #region IPopupWnd implimentation
    public void DoDataExchange() { }

	public void OnEnterPopup(object param)
	{
        BMSoundHelper.Play("popup_in");

        // Expects a four-element array of Data.Level, ScoreInfo, the first-clear bool and the edit
        // bool, in that order. Any other shape throws on the cast or the index.
        object[] parameters = (object[])param;

        level       = (Data.Level)parameters[0];
        scoreInfo   = (ScoreInfo)parameters[1];
        isFirstClear = (bool)parameters[2];
        isEdit = (bool)parameters[3];


        levelNumber.text = "Level " + (level.levelNumber + 1);
        // The #,### format renders zero as an empty string, so zero needs an explicit "0".
        score.text      = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
        coinCount = PriveLio.Wallet.GetItemCount("coin");
        coinText.text   = coinCount +"";
        rewardCoinRoot.SetActive(false);
        btnDoubleReward.SetActive(false);
        btnClaim.SetActive(false);
        btnClaim2.SetActive(false);
        btnReward.SetActive(false);
        btnNext.SetActive(true);
        btnNext2.SetActive(false);

        isClaim = false;

        best.gameObject.SetActive(false);

        rewardbox.Play("idle");
        top.SetActive(false);

        for (int i=0; i<stars.Length; ++i)
            stars[i].gameObject.SetActive(false);

        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(false);
        }

        int clearCount = GetClearLevelCount();
        progressPercent = 0;

        if (isFirstClear)
        {

            // Milestones fall at 4 cleared levels, then every 8 more. For example, 6 clears gives
            // (6-4)%8 = 2, so 25; 12 clears gives 0, so 100; 3 clears gives 75.
            if (clearCount <= 4)
                progressPercent = ((clearCount) % 4 == 0 ? 100 : ((clearCount) % 4)/4f * 100);
            else progressPercent = ((clearCount - 4) % 8 == 0 ? 100 : ((clearCount - 4) % 8) / 8f * 100);

            // True when in edit mode or when there is no milestone. Otherwise the 25 coins and the
            // level's reward flag are saved here at once, and closing waits for the claim
            // animation.
            if (!(!isEdit && progressPercent == 100))
            {
                isCloseable = true;

            }
            else
            {
                isCloseable = false;

                PriveLio.Wallet.Gain("coin", 25, "LevelClearBox");
                PriveLio.Wallet.Save();
                level.record.isGainReward = true;
                level.SaveContext();
            }
            // Steps back one clear so the bar starts at its pre-clear value and then tweens to
            // progressPercent. For example, at 12 clears it starts from 11, giving (11-4)%8 = 7,
            // so 87.5.
            clearCount--;
        }
        else
        {
            isCloseable = true;
        }

        if (clearCount <= 4)
            progress.Percent = ((clearCount) % 4 == 0 ? 100 : ((clearCount) % 4) / 4f * 100);
        else
            progress.Percent = ((clearCount - 4) % 8 == 0 ? 100 : ((clearCount - 4) % 8) / 8f * 100);

        // A count sitting exactly on a milestone would show a full bar, so it is shown as empty
        // instead, as the start of the next segment.
        if (progress.Percent == 100)
            progress.Percent = 0;

        // The reward-video next button is only considered outside edit mode, once level 12 of the
        // first package is cleared, and when no box opens on this clear.
        if (!isEdit && progressPercent<100 && DataContainer<Data.Root>.Data.packages[0].levels[12].record.isClear)
        { 
            SetNextButton();
            // Incremented after SetNextButton, so the modulo test there sees the count from before
            // this clear.
            Director.clearCount++;
        }

        StartCoroutine(CoStarAnimation());
	}

	public void OnLeavePopup()
	{
        BMSoundHelper.Play("popup_out");
    }

    /// <summary>
    /// On every fourth qualifying clear, swaps btnNext for btnReward plus btnNext2 when a video is
    /// available. On the first clear of level 12 the count is forced to 3, so (3+1)%4 = 0 offers
    /// the video at once, and the later increment makes the count 4.
    /// </summary>
    void SetNextButton()
    {
        if (isFirstClear && level.levelNumber == 12)
            Director.clearCount = 3;

        if ((Director.clearCount + 1) % 4 == 0)
        {
            if (RewardVideoAd.IsPossibleToShowVideo())
            {
                top.SetActive(true);

                btnReward.SetActive(true);

                btnNext.SetActive(false);
                btnNext2.SetActive(true);

                DWATTHelper.logEvent("RewardAds", "ClearPopup", "Show");
            }
            else
            {
                btnReward.SetActive(false);

                btnNext.SetActive(true);
                btnNext2.SetActive(false);
                DWATTHelper.logEvent("RewardAds", "ClearPopup", "Hide");
            }
        }
        else
        {
            top.SetActive(false);
            btnReward.SetActive(false);

            btnNext.SetActive(true);
            btnNext2.SetActive(false);
        }
    }

    /// <summary>
    /// Waits 0.4 s, then pops each earned star to double size and back with a sound and a particle
    /// burst. stars and particle need at least scoreInfo.star entries.
    /// </summary>
    IEnumerator CoStarAnimation()
    {
        yield return new WaitForSeconds(0.4f);
        for(int i = 0; i < scoreInfo.star; ++i)
        {
            stars[i].transform.localScale = Vector3.one;
            stars[i].color = new Color(1, 1, 1, 1);
        }

        for (int i = 0; i < scoreInfo.star; ++i)
        {
            stars[i].gameObject.SetActive(true);
            Holoville.HOTween.HOTween.To(stars[i].transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one * 2));
            yield return new WaitForSeconds(0.2f);
            Holoville.HOTween.HOTween.To(stars[i].transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));

            BMSoundHelper.Play(string.Format("clear_star{0}", i + 1));
            yield return new WaitForSeconds(0.2f);
            particle[i].Play();
        }

        if (scoreInfo.score >= level.record.bestScore)
        {
            BMSoundHelper.Play("clear_highscore");
            best.gameObject.SetActive(true);

            best.transform.localScale = Vector3.one * 1.2f;
            best.color = new Color(1, 1, 1, 0);
            Holoville.HOTween.HOTween.To(best, 0.3f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));
            Holoville.HOTween.HOTween.To(best.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one));
        }

        if (isFirstClear)
            StartCoroutine(CoRewardAnimation());
    }

    /// <summary>
    /// Tweens the bar over 0.6 s, then opens the box if the milestone was reached and empties the
    /// bar behind it. The interstitial is requested either way.
    /// </summary>
    IEnumerator CoRewardAnimation()
    {
        Holoville.HOTween.HOTween.To(progress, 0.6f, new TweenParms().Prop("Percent", progressPercent));

        yield return new WaitForSeconds(0.6f);

        if (!isEdit)
        { 
            if (progressPercent == 100)
            {
                top.SetActive(true);
                StartCoroutine(CoTresureAnimation());
                progress.Percent = 0;
        }
        }

        PriveLio.Context.AdManager.ShowInterstitial("YTIME", true, success =>
        {
        });
    }

    /// <summary>
    /// Reads the wallet first, so coins already gained are included, then after 1 s counts coinText
    /// up to that value over 0.5 s.
    /// </summary>
    IEnumerator CoCoinText()
    {
        coinCount = PriveLio.Wallet.GetItemCount("coin");
        yield return new WaitForSeconds(1);
        Director.textMeshEx.IncreaseNumberWithAnimation(coinText, coinCount, 0.5f);
    }

    /// <summary>
    /// Plays the box opening, then after 1.1 s scales the +25 label up from zero. Levels below
    /// levelNumber 19 get only btnClaim2. From 19 on, the double-reward and claim buttons appear if
    /// a video can be shown, otherwise btnClaim2.
    /// </summary>
    public IEnumerator CoTresureAnimation()
    {
        rewardbox.Play("open");
        BMSoundHelper.Play("clear_gift");
        yield return new WaitForSeconds(0.1f);
        
        rewardCoinText.text = "+25";
        rewardCoinRoot.SetActive(true);
        rewardCoinRoot.transform.localScale = new Vector3(0, 0, 0);
        yield return new WaitForSeconds(1);
        Holoville.HOTween.HOTween.To(rewardCoinRoot.transform, 0.3f, "localScale", Vector3.one);

        if (level.levelNumber < 19)
        {
            btnClaim2.SetActive(true);
        }
        else
        {
            if (RewardVideoAd.IsPossibleToShowVideo())
            {
                btnDoubleReward.SetActive(true);
                btnClaim.SetActive(true);
                DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Show");
            }
            else
            {
                btnClaim2.SetActive(true);
                DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Hide");
            }
        }
    }

    /// <summary>
    /// Claim path: five coins fly from near the box to topCoinIcon at 0.1 s intervals, then the box
    /// and its buttons are reset. Closing is re-enabled only at the very end.
    /// </summary>
    public IEnumerator CoCoinAnimation()
    {
		isClaim = true;
        yield return new WaitForSeconds(0.1f);

        StartCoroutine(CoCoinText());
        Vector3[] path = new Vector3[3];

        coins[0].transform.parent.localPosition = new Vector3(-0.73f, 1.05f, -4);
        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(true);
            coins[i].transform.localPosition = Vector3.zero;

            path[0] = coins[i].transform.position;
            path[2] = topCoinIcon.transform.position;
            // The control point is the midpoint shifted 2 units left, which bows the curved path;
            // z stays at the starting depth.
            path[1] = new Vector3((path[0].x + path[2].x) / 2 - 2, (path[0].y + path[2].y) / 2, path[0].z);
            
            TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved)).OnComplete(() =>
            {
            });

            Holoville.HOTween.HOTween.To(coins[i].transform, 1f, parms);

            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(false);
        }

        yield return new WaitForSeconds(0.2f);

        rewardbox.Play("idle");
        btnDoubleReward.SetActive(false);
        btnClaim.SetActive(false);
        btnClaim2.SetActive(false);
        rewardCoinRoot.SetActive(false);

        // After levelNumber 11 or 27, HavingFunPopup is shown unless the user record marks the
        // review as opened.
        if (level.levelNumber == 11 || level.levelNumber == 27)
        {
            if (!DataContainer<Data.Root>.Data.userdata.record.isOpendReview)
                Scene.ShowPopup("HavingFunPopup");
            
        }
        isCloseable = true;
    }

    /// <summary>
    /// Reward-video path from the next button. It runs the same coin flight from an origin near
    /// that button, then closes the popup with ClearType.Next.
    /// </summary>
    public IEnumerator CoCoinAnimation2()
    {
		isClaim = true;
        yield return new WaitForSeconds(0.1f);

        StartCoroutine(CoCoinText());
        coins[0].transform.parent.localPosition = new Vector3(1.14f, -4.01f, -4);
        Vector3[] path = new Vector3[3];
        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(true);
            coins[i].transform.localPosition = Vector3.zero;

            path[0] = coins[i].transform.position;
            path[2] = topCoinIcon.transform.position;
            path[1] = new Vector3((path[0].x + path[2].x) / 2 - 2, (path[0].y + path[2].y) / 2, path[0].z);

            TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved)).OnComplete(() =>
            {
            });

            Holoville.HOTween.HOTween.To(coins[i].transform, 1f, parms);

            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(false);
        }

        yield return new WaitForSeconds(0.2f);
        
        isCloseable = true;
        OnClickNext();
    }

    /// <summary>
    /// Walks the packages in order and stops at the first locked one. A cleared package adds all
    /// its levels; any other package adds only its cleared levels. For example, one cleared package
    /// of 20 followed by an unlocked one with 3 cleared gives 23.
    /// </summary>
    private int GetClearLevelCount()
    {
        int ret = 0;

        for (int i = 0, count = DataContainer<Data.Root>.Data.packages.Length; i < count; ++i)
        {
            if (DataContainer<Data.Root>.Data.packages[i].record.locked)     break;
            if (DataContainer<Data.Root>.Data.packages[i].record.isClear)    ret += DataContainer<Data.Root>.Data.packages[i].levels.Length;
            else
            {
                for (int j = 0; j < DataContainer<Data.Root>.Data.packages[i].levels.Length; ++j)
                {
                    if (DataContainer<Data.Root>.Data.packages[i].levels[j].record.isClear) ret++;
                }
            }
        }

        return ret;
    }
    #endregion

    #region Event
    /// <summary>
    /// Closes with ClearType.Next when allowed and the popup is still open. The reward paths call
    /// this directly after setting isCloseable.
    /// </summary>
    private void OnClickNext()
	{
        if (!isCloseable)   return;
        BMSoundHelper.Play("common_button");
        if (Scene.IsPopupOpen("Clear2Popup"))
			Scene.ClosePopup("Clear2Popup", ClearType.Next);
	}

    private void OnClickClose()
    {
        if (!isCloseable) return;
        BMSoundHelper.Play("common_button");
        if (Scene.IsPopupOpen("Clear2Popup"))
            Scene.ClosePopup("Clear2Popup", ClearType.Close);
    }

    private void OnClickReplay()
    {
        if (!isCloseable) return;
        BMSoundHelper.Play("common_button");
        if (Scene.IsPopupOpen("Clear2Popup"))
            Scene.ClosePopup("Clear2Popup", ClearType.Replay);
    }

    /// <summary>
    /// Offline, the plain claim animation runs with the 25 coins already granted. Otherwise input
    /// is locked during the video. A completed view grants a second 25, so the label reads +50; a
    /// cancel still plays the normal claim.
    /// </summary>
    private void OnClickDoubleReward()
    {
        if (isClaim)    return;
        isCloseable = false;
        BMSoundHelper.Play("common_button");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Fail");
            StartCoroutine("CoCoinAnimation");
            return;
        }

        Scene.Lock();
        DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Impression");
        RewardVideoAd.ShowVideo(result =>
        {
            Scene.Unlock();
            if (result)
            {
                DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Receive");
                rewardCoinText.text = "+50";
                PriveLio.Wallet.Gain("coin", 25, "LevelClearBox");
                PriveLio.Wallet.Save();

                level.record.isGainReward = true;
                level.SaveContext();

                StartCoroutine("CoCoinAnimation");
            }
            else
            {
                DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Cancel");
                StartCoroutine("CoCoinAnimation");
            }
        });
    }

    /// <summary>
    /// The coins were already credited in OnEnterPopup, so this only plays the animation.
    /// </summary>
    private void OnClickClaim()
	{
        if (isClaim)    return;
        isCloseable = false;
        BMSoundHelper.Play("common_button");
        StartCoroutine("CoCoinAnimation");
    }

    /// <summary>
    /// An offline or cancelled video goes straight to Next with no coins. A completed one grants 25
    /// coins, and CoCoinAnimation2 closes the popup afterwards.
    /// </summary>
    private void OnClickReward()
    {
        if (isClaim)    return;
        isCloseable = false;
        BMSoundHelper.Play("common_button");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DWATTHelper.logEvent("RewardAds", "ClearPopup", "Fail");
            isCloseable = true;
            OnClickNext();
            return;
        }

        Scene.Lock();
        DWATTHelper.logEvent("RewardAds", "ClearPopup", "Impression");
        RewardVideoAd.ShowVideo(result =>
        {
            Scene.Unlock();
            if (result)
            {
                DWATTHelper.logEvent("RewardAds", "ClearPopup", "Receive");
                PriveLio.Wallet.Gain("coin", 25, "ClearPopup");
                PriveLio.Wallet.Save();

                StartCoroutine("CoCoinAnimation2");
            }
            else
            {
                DWATTHelper.logEvent("RewardAds", "ClearPopup", "Cancel");
                isCloseable = true;
                OnClickNext();
            }
        });
    }

	/// <summary>
	/// Same as the close button but without the click sound.
	/// </summary>
	private void OnEscape()
	{
		if (!isCloseable)   return;
		if (Scene.IsPopupOpen("Clear2Popup"))
			Scene.ClosePopup("Clear2Popup", ClearType.Close);
    }

#endregion
}
