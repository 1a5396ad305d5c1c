/*
 * Runs a prize wheel with eight slices that can be spun again only after a timer runs out. On
 * entry it picks weights by coin balance, then either idles the wheel with a looping tween or
 * shows a countdown. Pressing stop picks a weighted slice, eases the wheel onto it and reveals the
 * prize. Claiming, directly or after a reward video that multiplies it, grants the item once,
 * plays a coin flight and pushes the next spin twelve hours out in PlayerPrefs. A watched video on
 * the countdown screen pulls that time four hours earlier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

// 룰렛 팝업 핸들러
public class LuckySpinPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public Transform wheel;    // 바늘
    public GameObject stopBtn;  // 스탑 버튼
    public GameObject claimBtn; // 코인 버튼

    public GameObject claimVideo;

    public GameObject closeBtn; // 닫기 버튼
    public GameObject watchBtn; // 광고 버튼
    public GameObject okBtn;    // 스팟

    public GameObject rewardRoot;
    public GameObject rewardAni;
    public GameObject rewardVideoIcon;

    public GameObject againText;    //다음에 돌릴수 있다는 표시

    public GameObject rewardBox;
    public GameObject top;
    public tk2dSprite topItemIcon;  //코인들이 날아갈 대상
    public tk2dSprite[] coins;      //코인 애니메이션용 코인
    public tk2dSprite itemIcon;     //보상 아이템 호출
    public TMPro.TextMeshPro claimText; //하단 코인 갯수 표시
    public TMPro.TextMeshPro itemCount; //보상 아이템 갯수 표시
    public TMPro.TextMeshPro timerText; //스핀 타이머 보상후 메세지
    public TMPro.TextMeshPro timerText2;//스핀 타이머 기본
    public TMPro.TextMeshPro topItemText;   //코인 갯수 표시

    /// <summary>
    /// Number of wheel slices; every per-slot array filled in SetItem is indexed 0..7 in step with
    /// it, slot i sitting at i × 45 degrees.
    /// </summary>
    private const int MAX_COUNT = 8;    //보상이 8개
    /// <summary>
    /// Exponent of the ease-out curve in UpdateRotation; larger values slow the wheel sooner.
    /// </summary>
    private float _Friction = 2.6f;     //감속 시간
    /// <summary>
    /// Fraction of _TotalTime before easing starts; at 0 the whole spin is a single deceleration.
    /// </summary>
    private float _SpeedUpTime = 0f;    //가속 시간
    /// <summary>
    /// Seconds a spin lasts from the stop press to landing, unless the snap in UpdateRotation ends
    /// it a little earlier.
    /// </summary>
    private float _TotalTime = 5f;      //회전 끝 시간

    private bool isRewardAniStarted = false;
    private bool isStop = false;
    private bool isGain = false;        //보상을 챙겼는지 여부
    private bool isShowAd = false;      //보상 광고 여부
    /// <summary>
    /// Looping idle spin tween; it is killed before any other rotation so two drivers never move
    /// the wheel at once.
    /// </summary>
    private Tweener tweener = null;

    /// <summary>
    /// Index of the chosen slice; stays -1 until a spin picks one and is set back to -1 by
    /// SetLuckySpinState.
    /// </summary>
    private int mForceReward = -1;      //기본 값. 지정되지 않으면 -1, 지정되었을때만 값이 연동됨.

    private int[] probabilities;        //보상별 확률
    private int[] itemCounts;           //보상별 아이템 갯수
    /// <summary>
    /// For example slot 6 grants 10 coins, or 40 after a watched video (multiplier 4); a value of 1
    /// shows a plain Claim label.
    /// </summary>
    private int[] rewardTimes;          //광고 보고 증가하는 보상 배수

    private string[] itemSpriteNames;   //보상별 이미지
    private string[] itemIds;           //보상별 이름

    /// <summary>
    /// Next allowed spin time, parsed from PlayerPrefs and counted down by CoStartTimer.
    /// </summary>
    private DateTime rewardTime = new DateTime();
    /// <summary>
    /// Weight rows picked by SetItem: row 0 below 100 coins, row 1 at 100 or more; both rows sum to
    /// 32.
    /// </summary>
    private int[][] probByCoin = new int[][]
    {
        /* 코인 100개 미만 */  new int[]{ 2, 3, 7, 3, 7, 2, 3, 5 },
        /* 코인 100개 이상 */ new int[]{ 1, 2, 4, 2, 8, 1, 8, 6 }
    };

    /// <summary>
    /// Shared by all instances; cleared while a spin is available and set again once a spin lands
    /// or the countdown is showing.
    /// </summary>
    public static bool isAlarm = true;  // 알림 온?

    /// <summary>
    /// Kills the idle spin when the popup object is disabled so the tween does not outlive it.
    /// </summary>
    void OnDisable()
    {
        if (tweener != null && tweener.destroyed == false)  // 파괴되지 않는 트윈이 존재할때는 트윈이 멈추고
        {
            tweener.Kill();                                 // 트윈 값도 리셋해버림
            tweener = null;
        }
    }

    public void DoDataExchange() {}

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");

        // Tables are filled before the state is set so a later spin and claim can index them.
        SetItem();
        SetLuckySpinState();
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
        isRewardAniStarted = false;
    }

    // Get random element on probabilities array.
    // 확률에 따라서 보상값 돌려주는 함수
    int GetRandomElement(ref int ElementIdx, out float Angle)
    {
        int randValue;

        // Until SPIN_REWARD_TIME has ever been written, the draw is fixed at 0, which lands on
        // slot 0 because both rows give it a nonzero weight. CanSpin later writes NONE instead of
        // deleting the key, so after the first claim every spin is weighted.
        if(PlayerPrefs.HasKey("SPIN_REWARD_TIME") == false)     // 최초에는 보상값 0번 돌려줌.
        {
            randValue = 0;
        }
        else
        {
            int sum = 0;

            for (int i = 0; i < MAX_COUNT; ++i)
            {
                sum += probabilities[i];
            }

            // Draws within the total weight, which is 32 for both rows.
            randValue = BMCommon.BMTool.Rand(0, sum);
        }

        Angle = 0f;
        // Walks cumulative weights: with row 0 and a draw of 6 the running sums are 2, 5, 12, so
        // slot 2 wins at 2 × 45 = 90 degrees.
        int _sum = 0;
        float oneItemAngle = 45;

        // 보상별로 45도 씩 8개.
        for (int i = 0; i < probabilities.Length; i++)
        {
            _sum += probabilities[i];
            // 확률에 따라서 보상 인덱스 번호 부여.
            if (randValue < _sum)
            {
                ElementIdx = i;
                Angle = oneItemAngle * i;
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Turns the wheel from its current angle onto the slice angle over _TotalTime, calling
    /// UpdateRotation once per frame until it reports done, then invokes callback.
    /// </summary>
    IEnumerator CoPlay(int TargetElementIdx, float ElementAngle, System.Action callback = null)
    {
        float InitialAngle = wheel.transform.eulerAngles.z;                     //각도 초기화
        // Clamp angle
        if (InitialAngle < 0f)
        {
            InitialAngle = 360f + InitialAngle;
        }
        // Shortest signed turn from the current angle to the target, in the range -180..180.
        float totalRotation = Mathf.DeltaAngle(InitialAngle, ElementAngle);     //각도 총계 초기화

        // Rotate more
        if (totalRotation < 0f)     // 총합 각도 < 0
        {
            // Extra whole turns make the wheel always go forward at least a lap: from 90 to 0 the
            // delta is -90, plus 720 gives 630, ending at 720, which is 0 again.
            totalRotation += 720f;
        }
        else                        // 총합 각도 >= 0
        {
            // From 30 to 90 the delta is 60, plus 360 gives 420, ending at 450, which is 90.
            totalRotation += 360f;
        }

        // Calc rotation
        float initialTime = Time.time;                                          // 각도 계산 시작값
        // With _SpeedUpTime at 0 the curve starts decelerating immediately.
        float centerTime = _SpeedUpTime;                                        // 속도 중앙값 == 가속 시간

        while (true)
        {
            bool finished = false;
            finished = UpdateRotation(InitialAngle, totalRotation, initialTime, centerTime);    // 회전 업데이트 

            if (finished) break;

            yield return null;
        }
        if (callback != null) { callback(); }   // 끝났으면 콜백 호출
    }

    /// <summary>
    /// Refreshes both countdown labels once a second from rewardTime until it passes, then rebuilds
    /// the popup state, where CanSpin now allows a spin.
    /// </summary>
    IEnumerator CoStartTimer()
    {
        TimeSpan remain = (rewardTime - DateTime.Now);      // 다음 스핀을 할때까지 남은 시간(누적됨)

        while(remain.TotalSeconds > 0)
        {
            remain = (rewardTime - DateTime.Now);

            // Only the hours, minutes and seconds parts are shown, each zero-padded to two digits,
            // for example 05:03:09.
            timerText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds);      // 2개의 텍스트에 남은 시간 표시
            timerText2.text = String.Format("{0:D2}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds);
            yield return new WaitForSeconds(1);
        }

        SetLuckySpinState();    // 시간이 끝나면 알아서 초기화
    }

    // 스핀 시작.
    public void StartRound()
    {
        BMSoundHelper.Play("reward_spin");

        // OnClickStop hides this button again right after StartRound returns.
        stopBtn.SetActive(true);
        claimBtn.SetActive(false);

        float angle = 0;
        GetRandomElement(ref mForceReward, out angle);  // 보상 값 돌려주고, 몇 번째 보상인지 ref로 받아옴.
        // FinishAnimation runs once the wheel has landed on slot mForceReward.
        StartCoroutine(CoPlay(mForceReward, angle, FinishAnimation));
    }

    // Update rotation
    private bool UpdateRotation(float initialAngle, float totalRotation, float initialTime, float speedUpTime)
    {
        // Normalised elapsed time: 0 at the press, 1 after _TotalTime seconds.
        float time = Time.time - initialTime;
        float sqrTime = Mathf.Clamp01(time / _TotalTime);

        // Rotate!
        float ratio = speedUpTime / _TotalTime;
        float revRatio = 1.0f - ratio;

        float revRatio1 = (sqrTime - ratio) / revRatio;
        // Ease-out: at half time 1 − 0.5^2.6 ≈ 0.835, so about 84% of the turn is done and the
        // rest crawls in.
        sqrTime = 1.0f - Mathf.Pow(1.0f - revRatio1, _Friction);     //감속 보간
        // Maps the eased value back past the speed-up fraction; with ratio 0 it is unchanged.
        sqrTime = sqrTime * revRatio + ratio;

        // Current angle
        float curAngle = initialAngle + (sqrTime) * totalRotation;

        // Test
        if(Mathf.Abs(curAngle - (initialAngle + totalRotation)) < 2f)
        {
            // isStop marks the wheel as being within 2 degrees of its target.
            isStop = true;
        }

        // Within 0.2 degrees the wheel snaps to the exact target and the spin is reported
        // finished.
        if (Mathf.Abs(curAngle - (initialAngle + totalRotation)) < 0.2f)
        {
            curAngle = initialAngle + totalRotation;
            sqrTime = 1f;
        }

        // Sets rotation directly every frame, which is why the idle tween must already be dead.
        wheel.rotation = Quaternion.Euler(0, 0, curAngle);


        // Is finished?
        return (sqrTime >= 1f);
    }

    // 애니메이션 시작
    private void FinishAnimation()
    {
        isAlarm = true;
        // Marks a prize as pending, so OnClickClose grants it before closing.
        isRewardAniStarted = true;
        // Re-enables the close button that OnClickStop blocked during the spin.
        closeBtn.GetComponent<BoxCollider>().enabled = true;
        AnimationReward();
    }

    // 보상 애니메이션
    void AnimationReward()
    {
        BMSoundHelper.Play("reward_get");
        SetRewardItem();
        // Kills any earlier scale tween on the prize so the pop-in always restarts from zero
        // scale.
        HOTween.Kill(rewardAni.transform);
        rewardAni.transform.localScale = Vector3.zero;
        rewardRoot.SetActive(true);

        Sequence mySequence = new Sequence();
        mySequence.Append(HOTween.To(rewardAni.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))
                                                                        .Ease(EaseType.EaseOutBack)));
        // The claim button appears 0.8 s into the sequence, after the 0.3 s pop-in, so it cannot
        // be pressed mid-animation.
        mySequence.InsertCallback(0.8f, () =>
                {
                    claimBtn.SetActive(true);
                });
        mySequence.Play();
    }
    /// <summary>
    /// Reads the wallet count when started, which in the claim flow is after Wallet.Gain, waits a
    /// second while coins fly, then counts the top label up to it from the pre-gain value
    /// CoClosePopup wrote there.
    /// </summary>
    IEnumerator CoItemText(string itemId)
    {
        int currentItemCount = PriveLio.Wallet.GetItemCount(itemId);
        yield return new WaitForSeconds(1f);
        Director.textMeshEx.IncreaseNumberWithAnimation(topItemText, currentItemCount, 0.5f);
    }
    public IEnumerator CoCoinAnimation()
    {
        yield return new WaitForSeconds(0.1f);

        top.SetActive(true);
        rewardBox.SetActive(false);

        int effectCount = 5;
        // Even slots are all coin rewards and fly five coin sprites; odd slots fly a single copy
        // of the item icon.
        if (mForceReward % 2 == 0)
        {
            topItemIcon.spriteName = "img_coin_s";
        }
        else
        {
            topItemIcon.spriteName = itemSpriteNames[mForceReward];
            effectCount = 1;
        }

        StartCoroutine(CoItemText(itemIds[mForceReward]));

        Vector3[] path = new Vector3[3];
        // Moves the coin group just in front of the prize icon so every coin starts from it.
        coins[0].transform.parent.localPosition = itemIcon.transform.localPosition + Vector3.back;

        for (int i = 0; i < effectCount; i++)
        {
            //Image 설정
            coins[i].spriteName = topItemIcon.spriteName;
            coins[i].gameObject.SetActive(true);
            coins[i].transform.localPosition = Vector3.zero;

            //Path 설정
            path[0] = coins[i].transform.position;
            path[2] = topItemIcon.transform.position;
            // Curve control point: midway between start and end, shifted 2 units left.
            path[1] = new Vector3((path[0].x + path[2].x) / 2f - 2f, (path[0].y + path[2].y) / 2f, path[0].z);
            TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved))
                                                    .OnComplete(() => 
                                                    {
                                                    }); 
            HOTween.To(coins[i].transform, 1f, parms);
            // Coins launch 0.1 s apart, each with a pickup sound.
            yield return new WaitForSeconds(0.1f);
            BMSoundHelper.Play("common_getcoin");
        }
        yield return new WaitForSeconds(1f);

        // Hides the first five coin sprites whatever count flew, so coins must hold at least five
        // entries.
        for (int i = 0; i < 5; i++)
        {
            coins[i].gameObject.SetActive(false);
        }
    }

    // 보상 아이템.
    private void SetRewardItem()
    {
        // No slice chosen yet, so there is nothing to show.
        if (mForceReward == -1)
        {
            return;
        }

        int rewardTime = rewardTimes[mForceReward];
        itemIcon.spriteName = itemSpriteNames[mForceReward];
        // Slot 4 (50 coins, multiplier 1) shows the video badge and shifts its icon right;
        // OnClickClaim sends it down the video path.
        if (mForceReward == 4)      // 마지막 코인이 돈벼락일때.
        {
            rewardVideoIcon.SetActive(true);
            itemIcon.transform.localPosition = new Vector3(0.78f, 0f, 0f);
        }
        else
        {
            rewardVideoIcon.SetActive(false);
            itemIcon.transform.localPosition = Vector3.zero;
        }

        // OnClickClaim treats the exact text Claim as the no-video case, so these labels decide
        // which claim path runs.
        if (rewardTime <= 1)    // 배수 보상이 아닐때는 광고 출력 끄기
        {
            claimVideo.SetActive(false);
            claimText.transform.localPosition = new Vector3(0f, 0.12f, -1f);
            claimText.text = "Claim";
        }
        else if (RewardVideoAd.IsPossibleToShowVideo())     // 배수 보상일때 광고 조건 만족하면 주기.
        {
            // Multiplied offer: the label reads, for example, x 2 beside the video icon.
            claimVideo.SetActive(true);
            claimText.transform.localPosition = new Vector3(0.6f, 0.12f, -1f);
            claimText.text = string.Format("x {0}", rewardTime);

            DWATTHelper.logEvent("RewardAds", "LuckySpinX2", "Show");
        }
        else                           // 배수 보상일때 광고 조건 만족 못하면 막기.
        {
            claimVideo.SetActive(false);
            claimText.transform.localPosition = new Vector3(0f, 0.12f, -1f);
            claimText.text = "Claim";

            DWATTHelper.logEvent("RewardAds", "LuckySpinX2", "Hide");
        }

        itemCount.text = string.Format("{0}", itemCounts[mForceReward]);
    }

    /// <summary>
    /// True on first use or once the stored time has passed; in that second case the key is reset
    /// to NONE, so SetSpinTime next counts from now.
    /// </summary>
    private bool CanSpin()                              // 스핀을 돌릴수 있는지 판단
    {
        string RewardTime = PlayerPrefs.GetString("SPIN_REWARD_TIME", "NONE");
        if (RewardTime.Equals("NONE") == true)          // 최초 로그인
        {
            return true;
        }

        TimeSpan remain = (DateTime.Parse(RewardTime) - DateTime.Now);    //타이머 진행 시간

        if(remain.TotalSeconds > 0d)
        {
            return false;
        }

        PlayerPrefs.SetString("SPIN_REWARD_TIME", "NONE");
        PlayerPrefs.Save();
        return true;
    }

    /// <summary>
    /// Shifts the stored next-spin time by hours, counting from now when none is stored and from
    /// the stored time otherwise. Claim passes 12; a watched video passes -4, so 10 hours left
    /// becomes 6.
    /// </summary>
    private void SetSpinTime(int hours)
    {
        DateTime dateTime = new DateTime();
        string RewardTime = PlayerPrefs.GetString("SPIN_REWARD_TIME", "NONE");
        if (RewardTime == "NONE")
        {
            dateTime = DateTime.Now.AddHours(hours);
        }
        else
        {
            dateTime = DateTime.Parse(RewardTime).AddHours(hours);
        }

        PlayerPrefs.SetString("SPIN_REWARD_TIME", dateTime.ToString("yyyy/MM/dd HH:mm:ss"));
        PlayerPrefs.Save();

        // Reloads the field from the saved text so the countdown uses the same second-rounded
        // value.
        DateTime.TryParse(PlayerPrefs.GetString("SPIN_REWARD_TIME"), out rewardTime);
        // Restarted by name so only one countdown runs at a time.
        StopCoroutine("CoStartTimer");
        StartCoroutine("CoStartTimer");

        BunnyPopAlarm.RegisterSpinAlarm();
    }

    private IEnumerator CoClosePopup(bool isClose = false)  // 닫기(완전 닫기 false로 기본 설정됨. 닫을때만 true.)
    {
        // isGain stops a second grant when claim and close both reach here; SetLuckySpinState
        // clears it.
        if(isGain == false)
        {
            isGain = true;

            int reward;
            if (isShowAd == true)
            {
                // For example slot 6 after a video: 10 × 4 = 40 coins.
                reward = itemCounts[mForceReward] * rewardTimes[mForceReward];
                itemCount.text = string.Format("{0}", reward);

            }
            else
            {
                reward = itemCounts[mForceReward];
            }

            // Shows the pre-gain count so CoItemText can count up from it.
            topItemText.text = PriveLio.Wallet.GetItemCount(itemIds[mForceReward]).ToString();

            PriveLio.Wallet.Gain(itemIds[mForceReward], reward, "LuckySpin");
            PriveLio.Wallet.Save();

            StartCoroutine(CoCoinAnimation());
            // Waits out the coin flight before switching to the countdown view.
            yield return new WaitForSeconds(2.5f);

            isRewardAniStarted = false;

            SetSpinTime(12);
            SetNextTimeImage();
            yield return new WaitForSeconds(0.5f);

            if (isClose == true) { Scene.ClosePopup("LuckySpinPopup"); }
        }
    }

    // Set next play texts
    private void SetNextTimeImage()
    {
        // Switches to the waiting view; the watch button that offers an earlier spin appears only
        // when a video can be shown.
        rewardRoot.SetActive(false);
        claimBtn.SetActive(false);
        againText.SetActive(true);

        if (RewardVideoAd.IsPossibleToShowVideo())     // 광고 조건 들어오면
        {
            watchBtn.SetActive(true);
            okBtn.SetActive(false);

            DWATTHelper.logEvent("RewardAds", "LuckySpin4Hour", "Show");
        }
        else
        {
            watchBtn.SetActive(false);
            okBtn.SetActive(true);

            DWATTHelper.logEvent("RewardAds", "LuckySpin4Hour", "Hide");
        }

        // Restarts the countdown, which also covers entering the popup while no spin is available.
        StopCoroutine("CoStartTimer");
        StartCoroutine("CoStartTimer");
    }

    private void SetItem()
    {
        // Weight row by coin balance, for example 99 coins uses row 0; the tables below share one
        // index per wheel slice.
        if (PriveLio.Wallet.GetItemCount("coin") >= 100)
        {
            probabilities = probByCoin[1];
        }
        else
        {
            probabilities = probByCoin[0];
        }

        itemCounts = new int[] { 100, 1, 25, 1, 50, 1, 10, 1 };
        itemSpriteNames = new string[] { "img_coin_200", "icon_bomb", "img_coin_15", "icon_lightning", "img_coin_90", "icon_beam", "img_coin_s", "icon_rainbow" };
        itemIds = new string[] { "coin", "fire", "coin", "lightning", "coin", "beam", "coin", "rainbow" };
        rewardTimes = new int[] { 1, 2, 2, 2, 1, 2, 4, 2 };

    }

    /// <summary>
    /// Resets per-spin flags and visuals, then shows either an idle spinning wheel when CanSpin
    /// allows it or the countdown view. It also runs when the countdown ends and after a watched
    /// video moves the time into the past.
    /// </summary>
    private void SetLuckySpinState()
    {
        if (tweener != null && tweener.destroyed == false)
        {
            tweener.Kill();
            tweener = null;
        }

        mForceReward = -1;
        isShowAd = false;
        isGain = false;
        isStop = false;

        top.SetActive(false);
        againText.SetActive(false);
        watchBtn.SetActive(false);
        okBtn.SetActive(false);
        rewardRoot.SetActive(false);
        rewardBox.SetActive(true);
        rewardVideoIcon.SetActive(false);
        closeBtn.GetComponent<BoxCollider>().enabled = true;

        for (int i = 0; i < 5; i++)
        {
            coins[i].gameObject.SetActive(false);
        }

        // Wheel back to 0 degrees so the next spin starts from a known angle.
        wheel.transform.localRotation = Quaternion.identity;

        // On NONE or a missing key the parse fails and rewardTime becomes DateTime.MinValue.
        DateTime.TryParse(PlayerPrefs.GetString("SPIN_REWARD_TIME"), out rewardTime);

        if (CanSpin() == true)      // 스핀이 돌아왔으면
        {
            isAlarm = false;

            stopBtn.SetActive(true);
            claimBtn.SetActive(false);

            // Idle spin: one full turn every 3 seconds, looping without end until OnClickStop or
            // OnDisable kills it.
            TweenParms parms = new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, 360f), EaseType.Linear, false).Beyond360())
                                                .Loops(-1, LoopType.Restart);
            tweener = HOTween.To(wheel.transform, 3f, parms);
        }
        else                        // 스핀이 아직 없으면
        {
            isAlarm = true;
            stopBtn.SetActive(false);
            SetNextTimeImage();
        }
    }
    private void OnClickStop()
    {
        BMSoundHelper.Play("common_button");
        // The idle tween dies before CoPlay starts driving the rotation.
        if (tweener != null && tweener.destroyed == false)
        {
            tweener.Kill();
            tweener = null;
        }
        StartRound();
        stopBtn.SetActive(false);
        // Close stays blocked until FinishAnimation turns it back on.
        closeBtn.GetComponent<BoxCollider>().enabled = false;
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        // Closes without granting when no prize is pending or on slot 4; otherwise it grants the
        // base reward first, then closes.
        if (isRewardAniStarted == false || mForceReward == 4) 
        {
            Scene.ClosePopup("LuckySpinPopup", null);
        }
        else
        {
            StartCoroutine(CoClosePopup(true));
        }
    }

    private void OnClickClaim()
    {
        BMSoundHelper.Play("common_button");
        // Slot 4 always goes through the video even though its label reads Claim.
        if(mForceReward != 4 && claimText.text.Equals("Claim") == true)     // 광고 조건 없이 그냥 받는 경우
        {
            isShowAd = false;
            StartCoroutine(CoClosePopup());
        }
        else                                                                // 광고 조건 들어왔는지 확인하고 받기
        {
            NetworkReachability status = Application.internetReachability;
            // Offline: shows an alert and grants nothing, so the prize stays claimable.
            if (status == NetworkReachability.NotReachable)
            {
                Scene.ShowPopup("AlertPopup");

                DWATTHelper.logEvent("RewardAds", "LuckySpinX2", "Fail");
            }
            else
            {
                Scene.Lock();
                DWATTHelper.logEvent("RewardAds", "LuckySpinX2", "Impression");

                RewardVideoAd.ShowVideo((bool result) =>
                {
                    Scene.Unlock();
                    if (result == true)
                    {
                        DWATTHelper.logEvent("RewardAds", "LuckySpinX2", "Receive");

                        // Multiplied grant; the popup stays open on the countdown.
                        isShowAd = true;
                        StartCoroutine(CoClosePopup());
                    }
                    else
                    {
                        DWATTHelper.logEvent("RewardAds", "LuckySpinX2", "Cancel");
                        // A cancelled video still grants the base reward and then closes.
                        isShowAd = false;
                        StartCoroutine(CoClosePopup(true));
                    }
                });
            }
        }
    }

    /// <summary>
    /// Rewards a watched video on the countdown screen by moving the next spin four hours earlier,
    /// resetting the wheel if a spin is now available.
    /// </summary>
    private void OnClickWatch()
    {
        BMSoundHelper.Play("common_button");
        NetworkReachability status = Application.internetReachability;
        if (status == NetworkReachability.NotReachable)
        {
            Scene.ShowPopup("AlertPopup");

            DWATTHelper.logEvent("RewardAds", "LuckySpin4Hour", "Fail");
        }
        else
        {
            Scene.Lock();
            DWATTHelper.logEvent("RewardAds", "LuckySpin4Hour", "Impression");

            RewardVideoAd.ShowVideo((bool result) =>
            {
                Scene.Unlock();
                if (result == true)
                {
                    DWATTHelper.logEvent("RewardAds", "LuckySpin4Hour", "Receive");

                    SetSpinTime(-4);
                    if (CanSpin() == true)
                    {
                        SetLuckySpinState();
                    }
                    isRewardAniStarted = false;
                }
                else
                {
                    DWATTHelper.logEvent("RewardAds", "LuckySpin4Hour", "Cancel");
                }
                
            });
        }
    }
}
