/*
 * Serves both the in-game pause menu and the home settings screen, choosing the layout by whether
 * param's text is Pause. Toggles for music, effects and notifications flip persistent flags and
 * refresh their icons through SetBtn. The pause buttons close the popup with a PAUSE_RESULT that
 * the caller acts on.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

// 설정창 팝업
public class SettingPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField]
	Camera			cam;
    [SerializeField]
    GameObject			curtain;

    public GameObject pauseContents;

    public GameObject settingContents;
    public GameObject bgm;
    public GameObject sfx;
    public GameObject privacypolicy;
    public tk2dSprite bgmIcon;
    public tk2dSprite sfxIcon;
    public tk2dSprite noticeIcon;

    public TMPro.TextMeshPro title;

	private List<GameObject> items = new List<GameObject> ();
	/// <summary>
	/// Close result: STAY for close or escape, RETRY and QUIT from the pause buttons.
	/// </summary>
	public enum PAUSE_RESULT
	{
		STAY,
		RETRY,
		QUIT
	}

	public void DoDataExchange() { }

	public void OnEnterPopup( object param )
    {
        // param must be non-null; any value other than Pause picks the settings layout.
        if(param.ToString() == "Pause") // 인게임 일시 정지 팝업 UI
        {
            bgm.transform.localPosition = new Vector3(1.28f, 2.72f, -1.0f);
            sfx.transform.localPosition = new Vector3(-1.28f, 2.72f, -1.0f);
			pauseContents.SetActive(true);
            settingContents.SetActive(false);
            title.text = "Pause";
		}
        else        // 홈페이지 설정창 팝업 UI
		{
            bgm.transform.localPosition = new Vector3(0, 2.72f, -1.0f);
            sfx.transform.localPosition = new Vector3(-2.52f, 2.72f, -1.0f);
            pauseContents.SetActive(false);
            settingContents.SetActive(true);
            title.text = "Settings";
        }

        SetBtn();
        // The privacy policy button appears only when BMGDPR reports an EU user.
        privacypolicy.SetActive(BMGDPR.IsEU());
	}

	public void OnLeavePopup()
	{
	}

    // BGM 버튼.
    void OnClickSettingBgm()
    {
        BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;
        // The flag is flipped first so Director applies the new setting.
        Director.Instance.BGMSetting();
        BMSoundHelper.Play("common_button");
        SetBtn();
    }

    // SFX 버튼.
    void OnClickSettingSfx()
	{
        BMSoundHelper.EnableSFX = !BMSoundHelper.EnableSFX;
        BMSoundHelper.Play("common_button");
        SetBtn();
    }

    // 알림 버튼.
    void OnClickSettingNotice()
    {
        BMSoundHelper.Play("common_button");
        // The notice flag is saved before alarms are registered or removed, so the choice
        // persists.
        DataContainer<Data.Root>.Data.userdata.record.notice = !DataContainer<Data.Root>.Data.userdata.record.notice;
        DataContainer<Data.Root>.Data.userdata.SaveContext();

        if (DataContainer<Data.Root>.Data.userdata.record.notice == true)
        {
            BunnyPopAlarm.RegisterAlarm();
        }
        else
        {
            BunnyPopAlarm.AllUnRegister();
        }
        
        SetBtn();
    }

    // 리셋 버튼.
    void OnClickRetry()
	{
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("SettingPopup", PAUSE_RESULT.RETRY);
	}

	// 로비 버튼.
	void OnClickBack()
	{
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("SettingPopup", PAUSE_RESULT.QUIT);
	}

	// 평점 버튼.
	void OnClickRate()
	{
		BMSoundHelper.Play("common_button");
		// Records that the review page was opened and saves it before leaving for the store.
		DataContainer<Data.Root>.Data.userdata.record.isOpendReview = true;
		DataContainer<Data.Root>.Data.userdata.SaveContext();
		PriveLio.Store.UncleBill.OpenStore();
	}

	// 피드백 버튼.
	void OnClickFeedBack()
	{
		BMSoundHelper.Play("common_button");
		BMCommon.Share.SendFeedback();
	}

    void OnClickPrivacyPolice()
    {
        BMCommon.Share.ShowPrivacyPolicyNotice();
    }

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("SettingPopup", PAUSE_RESULT.STAY);
	}

    /// <summary>
    /// Icons are read back from the current flags, so every toggle ends with this call to keep them
    /// in step.
    /// </summary>
    void SetBtn()
    {
        bgmIcon.spriteName = BMSoundHelper.EnableBGM ? "icon_bgm_on" : "icon_bgm_off";
        sfxIcon.spriteName = BMSoundHelper.EnableSFX ? "icon_sfx_on" : "icon_sfx_off";
        noticeIcon.spriteName = DataContainer<Data.Root>.Data.userdata.record.notice ? "icon_noti_on" : "icon_noti_off";
    }

    void OnEscape()
    {
        Scene.ClosePopup("SettingPopup", PAUSE_RESULT.STAY);
    }
}
