/*
 * Shows the result of a finished level: stars, score, a best-score label and a progress bar whose
 * filling grants a 25-coin box. OnEnterPopup unpacks the level and score, resets the widgets,
 * computes the bar's start and target from the cleared-level count, grants the box coins at once
 * when the bar fills, then starts CoStarAnimation. On a first clear, CoStarAnimation chains into
 * CoRewardAnimation and CoTresureAnimation. The claim and ad buttons run one of two coin-flight
 * coroutines. isCloseable gates every close path and isClaim blocks a second claim, so the popup
 * stays open until the reward flow finishes.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;
using TMPro;
using Holoville.HOTween;
using PriveLio;
using Holoville.HOTween.Plugins;

public class ClearPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera                  cam;
    [SerializeField]
    GameObject              curtain;
    public tk2dSprite[]     stars;
    public ParticleSystem[] particle;
    public TextMeshPro      score;
    public TextMeshPro      best;
    public TextMeshPro      levelNumber;
    public tk2dProgress     progress;
    public TextMeshPro      coinText;
    public GameObject       box;
    public GameObject       top;
    public GameObject       topCoinIcon;
    public GameObject[]     coins;

    public Animator         rewardbox;
    public GameObject       rewardCoinRoot;
    public GameObject       btnDoubleReward;
    public GameObject       btnClaim;
    public GameObject       btnClaim2;
    public TextMeshPro      rewardCoinText;

    public GameObject       btnReward;
    public GameObject       btnNext;
    public GameObject       btnNext2;

    int coinCount = 0;

    public static string closeMessage;
    public void DoDataExchange()
    {
    }


    private Data.Level      level;
    private ScoreInfo       scoreInfo;
    private bool            isFirstClear;
    /// <summary>
    /// Checked by OnClickNext, OnClickClose, OnClickReplay and OnEscape. It is false while a filled
    /// box still has to be claimed, or while a coin flight or reward ad runs.
    /// </summary>
    private bool            isCloseable;
    /// <summary>
    /// Set when a coin flight starts and reset only in OnEnterPopup, so the claim, double-reward
    /// and reward buttons act once per showing.
    /// </summary>
    private bool            isClaim = false;
    private bool            isEdit;
    /// <summary>
    /// Target percent for the bar after this clear. 100 means this clear filled a box, and its
    /// coins were granted on entry.
    /// </summary>
    private float           progressPercent;

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");

        // param must be an object array holding the level, its ScoreInfo, the first-clear flag and
        // the edit flag, in that order.
        object[] parameters = (object[])param;
        level = (Data.Level)parameters[0];
        scoreInfo = (ScoreInfo)parameters[1];
        isFirstClear = (bool)parameters[2];
        isEdit = (bool)parameters[3];

        levelNumber.text = "Level " + (level.levelNumber + 1);
        // The "#,###" format prints nothing for zero, hence the explicit "0".
        score.text = scoreInfo.score == 0 ? "0": string.Format("{0:#,###}", scoreInfo.score);

        coinCount = Wallet.GetItemCount("coin");
        coinText.text = coinCount + string.Empty;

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
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(false);
        }

        // The first four clears fill one box and each later box needs eight. Example: 6 clears
        // gives (6-4)%8 = 2, so 2/8 = 25 percent. Counts of 4, 12 or 0 give a remainder of 0,
        // which maps to 100.
        int clearCount = GetClearLevelCount();
        progressPercent = 0;
        if (isFirstClear)
        {
            if (clearCount <= 4)
            {
                progressPercent = clearCount % 4 == 0 ? 100 : (float)(clearCount % 4) / 4 * 100;
            }
            else
            {
                progressPercent = (clearCount - 4) % 8 == 0 ? 100 : (float)((clearCount - 4) % 8) / 8 * 100;
            }

            // Edit runs never grant the box. The coins are granted and saved here, before any
            // animation, and the level record is flagged.
            if (!isEdit && progressPercent == 100)
            {
                isCloseable = false;
                Wallet.Gain("coin", 25, "LevelClearBox");
                Wallet.Save();
                level.record.isGainReward = true;
                level.SaveContext();
            }
            else
            {
                isCloseable = true;
            }

            // The bar starts from the count before this clear, so CoRewardAnimation can tween it
            // forward. Example: 6 clears targets 25 percent and starts from 5, which is 12.5
            // percent.
            --clearCount;
        }
        else
        {
            isCloseable = true;
        }

        if (clearCount <= 4)
        {
            progress.Percent = clearCount % 4 == 0 ? 100 : (float)(clearCount % 4) / 4 * 100;
        }
        else
        {
            progress.Percent = (clearCount - 4) % 8 == 0 ? 100 : (float)((clearCount - 4) % 8) / 8 * 100;
        }

        // A full start value means the previous box was completed, so the bar is shown empty.
        // Example: at 5 clears the target is 12.5 percent, while the start count of 4 maps to 100
        // and is reset here to 0.
        if (progress.Percent == 100)
        {
            progress.Percent = 0;
        }

        // The ad offer is skipped in edit mode, when a box just filled, and until level index 12
        // of the first package is cleared. SetNextButton reads Director.clearCount before this
        // increment.
        if(!isEdit && progressPercent < 100 && DataContainer<Data.Root>.Data.packages[0].levels[12].record.isClear)
        {
            SetNextButton();
            Director.clearCount++;
        }
        
        StartCoroutine(CoStarAnimation());       
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    /// <summary>
    /// Shows the reward-ad button when (Director.clearCount + 1) % 4 == 0. The first clear of a
    /// level whose levelNumber is 12 forces the counter to 3, so that clear shows the offer (3 + 1
    /// = 4). The increment after the call then moves the counter to 4, and the next offer comes at
    /// 7.
    /// </summary>
    void SetNextButton()
    {
        if(isFirstClear && level.levelNumber == 12)
        {
            Director.clearCount = 3;
        }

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
    /// The stars and particle arrays must hold at least scoreInfo.star entries. Each star pops to
    /// double size, settles back with an overshoot ease, then plays its sound and particles, taking
    /// 0.4 s per star.
    /// </summary>
    IEnumerator CoStarAnimation()
    {
        yield return new WaitForSeconds(0.4f);
        for(int i=0; i<scoreInfo.star; ++i)
        {
            stars[i].transform.localScale = Vector3.one;
            stars[i].color = new Color(1, 1, 1, 1);
        }

        for (int i = 0; i < scoreInfo.star; ++i)
        {
            stars[i].gameObject.SetActive(true);     
            HOTween.To(stars[i].transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one * 2));
            yield return new WaitForSeconds(0.2f);
            HOTween.To(stars[i].transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
            BMSoundHelper.Play(string.Format("clear_star{0}", i + 1));
            yield return new WaitForSeconds(0.2f);            
            particle[i].Play();
        }

        // Because the check uses >=, a score equal to the stored best also shows the label, fading
        // in while shrinking from 1.2 to 1.
        if (scoreInfo.score >= level.record.bestScore)
        {
            BMSoundHelper.Play("clear_highscore");
            best.gameObject.SetActive(true);           

            best.transform.localScale = Vector3.one * 1.2f;
            best.color = new Color(1, 1, 1, 0);           
            HOTween.To(best, 0.3f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));
            HOTween.To(best.transform ,0.3f, new TweenParms().Prop("localScale", Vector3.one));            
        }

        if (isFirstClear)
        {
            StartCoroutine(CoRewardAnimation());
        }
    }

    /// <summary>
    /// The box opens only in the same case that granted the coins on entry. The bar is then reset
    /// to 0 so it reads as a new segment. The interstitial is requested after every first clear,
    /// and its callback does nothing.
    /// </summary>
    IEnumerator CoRewardAnimation()
    {
        HOTween.To(progress, 0.6f, new TweenParms().Prop("Percent", progressPercent));
        yield return new WaitForSeconds(0.6f);

        if (!isEdit && progressPercent == 100)
        {
            top.SetActive(true);
            StartCoroutine(CoTresureAnimation());
            progress.Percent = 0;
        }

        AdManager.ShowInterstitial("YTIME", true, (success) => { 
        
        
        } );

    }

    /// <summary>
    /// Reads the balance after the grant, then waits one second, about the 1.0 s flight of the
    /// first coin, before counting the label up to it.
    /// </summary>
    IEnumerator CoCoinText()
    {
        coinCount = Wallet.GetItemCount("coin");
        yield return new WaitForSeconds(1f);
        Director.textMeshEx.IncreaseNumberWithAnimation(coinText, coinCount, 0.5f);
    }

    /// <summary>
    /// levelNumber is zero-based, so displayed levels 1 to 19 only get the plain claim. From level
    /// 20 on, the double-reward and claim pair appears when a video can be shown; otherwise the
    /// plain claim is used.
    /// </summary>
    public IEnumerator CoTresureAnimation()
    {        
        rewardbox.Play("open");
        BMSoundHelper.Play("clear_gift");

        yield return new WaitForSeconds(0.1f);
        rewardCoinText.text = "+25";
        rewardCoinRoot.SetActive(true);

        rewardCoinRoot.transform.localScale = new Vector3(0,0,0);
        yield return new WaitForSeconds(1f);
        HOTween.To(rewardCoinRoot.transform, 0.3f, "localScale", Vector3.one);

        if (level.levelNumber < 19)
        {
            btnClaim2.SetActive(true);
        }
        else if (RewardVideoAd.IsPossibleToShowVideo())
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

    /// <summary>
    /// isClaim is set before the first yield, so it takes effect in the same call that started the
    /// coroutine. Five coins fly 0.1 s apart to the top coin icon through a midpoint shifted 2
    /// units left at the start depth. Afterwards the box and its buttons reset, and the popup
    /// becomes closeable but stays open.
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
            path[1] = new Vector3((path[0].x + path[2].x) / 2 - 2, (path[0].y + path[2].y) / 2, path[0].z);

            var parms = new TweenParms()
                        .Prop("position", new PlugVector3Path(path))
                        .OnComplete(() =>
                        {
                        });

            HOTween.To(coins[i].transform, 1.0f, parms);            
            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");
        }

        yield return new WaitForSeconds(1);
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
	
        if(level.levelNumber == 11 || level.levelNumber == 27)
        {
            if(!DataContainer<Data.Root>.Data.userdata.record.isOpendReview)
            {                
                Scene.ShowPopup("HavingFunPopup");
            }
        }
        
        isCloseable = true;
    }

    /// <summary>
    /// Runs the same flight as CoCoinAnimation from a different fixed position, without resetting
    /// the box. isCloseable must be set before OnClickNext, which returns early otherwise, so the
    /// popup closes with ClearType.Next.
    /// </summary>
    public IEnumerator CoCoinAnimation2()
    {
        isClaim = true;

        yield return new WaitForSeconds(0.1f);
        StartCoroutine(CoCoinText());
        coins[0].transform.parent.localPosition = new Vector3(1.14f, -4.01f, -4f);
        Vector3[] path = new Vector3[3];
        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(true);
            coins[i].transform.localPosition = Vector3.zero;

            path[0] = coins[i].transform.position;
            path[2] = topCoinIcon.transform.position;
            path[1] = new Vector3((path[0].x + path[2].x) / 2 - 2, (path[0].y + path[2].y) / 2, path[0].z);

            var parms = new TweenParms()
                        .Prop("position", new PlugVector3Path(path))
                        .OnComplete(() =>
                        {
                        });

            HOTween.To(coins[i].transform, 1.0f, parms);            
            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");
        }

        yield return new WaitForSeconds(1);
        for (int i = 0; i < 5; ++i)
        {
            coins[i].SetActive(false);
        }
        yield return new WaitForSeconds(0.2f);

        isCloseable = true;
        OnClickNext();
    }

    /// <summary>
    /// Stops at the first locked package. A cleared package counts all its levels; otherwise each
    /// cleared level counts. Example: a cleared 20-level package, then an unlocked one with 3
    /// cleared, then a locked one, gives 23.
    /// </summary>
    int GetClearLevelCount()
    {
        int count = 0;
        for (int i = 0, iEnd = DataContainer<Data.Root>.Data.packages.Length; i < iEnd; ++i)
        {
            if (DataContainer<Data.Root>.Data.packages[i].record.locked)
                break;

            if (DataContainer<Data.Root>.Data.packages[i].record.isClear)
            {
                count += DataContainer<Data.Root>.Data.packages[i].levels.Length;
            }
            else
            {
                for (int j = 0; j < DataContainer<Data.Root>.Data.packages[i].levels.Length; ++j)
                {
                    if (DataContainer<Data.Root>.Data.packages[i].levels[j].record.isClear)
                        ++count;
                }
            }
        }

        return count;
    }

    void OnClickNext()
    {
        if (!isCloseable)
            return;

        BMSoundHelper.Play("common_button");
        if (Scene.IsPopupOpen("ClearPopup"))
            Scene.ClosePopup("ClearPopup", ClearType.Next);
    }

    void OnClickClose()
    {
        if (!isCloseable)
            return;

        BMSoundHelper.Play("common_button");
        if (Scene.IsPopupOpen("ClearPopup"))
            Scene.ClosePopup("ClearPopup", ClearType.Close);
    }

    void OnClickReplay()
    {
        if (!isCloseable)
            return;

        BMSoundHelper.Play("common_button");
        if (Scene.IsPopupOpen("ClearPopup"))
            Scene.ClosePopup("ClearPopup", ClearType.Replay);
    }

    /// <summary>
    /// Runs after the box coins were already granted on entry. With no network the plain claim runs
    /// instead. A watched video adds another 25 coins, so the label shows +50 in total. A cancelled
    /// video still runs the claim with the original 25.
    /// </summary>
    void OnClickDoubleReward()
    {
        if (isClaim)
            return;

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
        RewardVideoAd.ShowVideo((result) =>
        {
            Scene.Unlock();

            if (result)
            {
                DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Receive");
                rewardCoinText.text = "+50";
                Wallet.Gain("coin", 25, "LevelClearBox");
                Wallet.Save();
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

    void OnClickClaim()
    {
        if (isClaim)
            return;

        isCloseable = false;
        BMSoundHelper.Play("common_button");
        StartCoroutine("CoCoinAnimation");
    }

    /// <summary>
    /// A watched video grants 25 coins and runs CoCoinAnimation2, which closes the popup. With no
    /// network or a cancelled video, isCloseable is forced true and the popup closes with Next at
    /// once.
    /// </summary>
    void OnClickReward()
    {
        if (isClaim)
            return;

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
        RewardVideoAd.ShowVideo((result) =>
        {
            Scene.Unlock();

            if (result)
            {
                DWATTHelper.logEvent("RewardAds", "ClearPopup", "Receive");
                Wallet.Gain("coin", 25, "ClearPopup");
                Wallet.Save();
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

    private void OnEscape()
    {
        if (!isCloseable)
            return;

        if (Scene.IsPopupOpen("ClearPopup"))
            Scene.ClosePopup("ClearPopup", ClearType.Close);
    }
}
