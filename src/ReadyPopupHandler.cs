/*
 * Shows a level's number, move limit and earned stars before play, then closes with a dictionary
 * whose isPlay entry tells the caller whether to start. Play is ignored until the opening
 * transition finishes.
 */
using UnityEngine;
using Data;
using System.Collections.Generic;

// 게임 진행전에 레벨에 대한 정보를 알려주는 팝업
public class ReadyPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public GameObject[] stars;

    public TMPro.TextMeshPro mission;
    public TMPro.TextMeshPro levelNumber;

	private bool isClickable = false;
	private Level level = null;

    public void DoDataExchange() { }
		
	public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");

        // param must be a Level; any other type throws here.
        level = (Level)param;

		isClickable = false;

	    // levelNumber is zero-based: 0 shows as Level 1.
	    levelNumber.text = "Level " + ( level.levelNumber + 1 );
	    mission.text = string.Format( "Pop all bubbles\nin {0} moves!", level.boardCondition.moveCount );
		
		for ( int i = 0; i < stars.Length; i++ )
		{
			// Lights the first starCount stars, for example 2 of 3.
			if ( i < level.record.starCount )
			{
				stars[i].SetActive( true );
			}
            else
            {
                stars[i].SetActive( false );
            }
		}
    }

	public void OnDidEnterPopup()
	{
		isClickable = true;
	}

    public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}

	void OnClickPlay()
	{
		// Taps that arrive before OnDidEnterPopup are dropped, so the level cannot start during
		// the intro.
		if ( isClickable == false )
		{
			return;
		}

		BMSoundHelper.Play("common_button");

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("isPlay", true);
        data.Add("addMoveCount", 0);

        Scene.ClosePopup("ReadyPopup", data);
    }

	void OnClickClose()
	{
		BMSoundHelper.Play("common_button");
		
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("isPlay", false);

        Scene.ClosePopup("ReadyPopup", data);
    }

	void OnEscape()
	{
		Scene.ClosePopup("ReadyPopup", new Dictionary<string, object> { { "isPlay", false } });
	}
}
