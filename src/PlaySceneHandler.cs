/*
 * Runs the bubble-shooter play scene: it sizes the board to the screen, loads the current level
 * into puzzleCtrl, and reacts to that controller's events to drive the item buttons, move counter,
 * animations, tutorials and the clear, fail, continue and pause popups. OnEnterScene subscribes
 * the controller and wallet handlers and OnLeaveScene removes the same set, so the two lists must
 * stay in step. LoadLevel is the shared reset path for DoDataExchange and replays. It re-derives
 * item unlocks, refreshes the buttons and opens a stage tracking event that DwattEnd closes once.
 * Level records and user flags are written into the shared data root and saved as they change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using Holoville.HOTween;
using TMPro;
using UnityEngine;

public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	public PuzzleCtrl puzzleCtrl;

	public GameObject board;

	public GameObject top;

	public GameObject leftLine;

	public GameObject rightLine;

	public TextMeshPro remainCount;

	public Item fire;

	public Item lightning;

	public Item rainbow;

	public Item beam;

	public GameObject addMove;

	public GameObject bottom;

	public Animator moveLeftAnimator;

	public Animator bubbleDropAnimator;

	public Animator beamShotAnimator;

	public Animator clearAnimator;

	public GameObject firework;

	public GameObject boxTutorialPosition;

	/// <summary>
	/// Level being played, taken from the data root in DoDataExchange; levelNumber is zero-based,
	/// so the tracking names and unlock thresholds use levelNumber + 1.
	/// </summary>
	private Data.Level currentlevel;

	/// <summary>
	/// True when the scene was entered from the editor; it unlocks every item, skips record saving
	/// and tutorials, and sends quits back to EditScene.
	/// </summary>
	private bool isEdit;

	private bool isPlay;

	private float playTime;

	/// <summary>
	/// Counts ball swaps, including the one a switch tutorial triggers; reset by LoadLevel and
	/// reported by DwattEnd.
	/// </summary>
	private int ballChangeCount;

	private int addMoveCount;

	private bool isValidOpenExitPopup = true;

	/// <summary>
	/// One-shot flags for tutorial steps 1 to 4, re-armed on every GameStart and cleared by
	/// CoShowTutorial the first time each step runs.
	/// </summary>
	private bool isShowTutorialStep1;

	private bool isShowTutorialStep2;

	private bool isShowTutorialStep3;

	private bool isShowTutorialStep4;

	/// <summary>
	/// Static, so the open-stage marker outlives this component; it makes endStageEvent fire at
	/// most once per DwattStart.
	/// </summary>
	private static bool isProgressLevel = false;

	private void Update()
	{
		// Seconds accumulate only while isPlay is true.
		if (isPlay)
		{
			playTime += Time.deltaTime;
		}
	}

	public void DoDataExchange()
	{
		// Fits the board to the screen. Rows of a hexagonal packing sit about 0.866 (√3/2) of a
		// cell apart, so the board height is 0.866 * height cells, with 4 units of screen height
		// kept free. Example: screen 10x20 with a 10x20 board gives sizeX = 1, but 17.32 > 16, so
		// sizeX becomes 16 / 17.32 ≈ 0.924.
		currentlevel = DataContainer<Data.Root>.Data.currentLevel;
		Vector2 screenSize = BunnyBannerAnchor.GetScreenSize();
		float sizeX = screenSize.x / Coordinate.width;
		if (sizeX * 0.866f * Coordinate.height > screenSize.y - 4f)
		{
			sizeX = (screenSize.y - 4f) / (0.866f * Coordinate.height);
		}
		Coordinate.sizeX = 1f * sizeX;
		Coordinate.sizeY = 0.866f * sizeX;
		// The side lines sit at half the scaled board width on each side of centre.
		leftLine.transform.localPosition = Vector3.left * (Coordinate.sizeX * Coordinate.width / 2f);
		rightLine.transform.localPosition = Vector3.right * (Coordinate.sizeX * Coordinate.width / 2f);
		// Must follow the Coordinate update so the controller lays out the level with the new cell
		// size.
		LoadLevel(false);
		addMove.SetActive(false);
		remainCount.text = currentlevel.boardCondition.moveCount + string.Empty;
	}

	public void OnEnterScene(object param)
	{
		// The parameter must be a dictionary holding a bool "isEdit" and an int "addMoveCount"; a
		// missing key or wrong type throws here.
		Dictionary<string, object> levelData = (Dictionary<string, object>)param;
		isEdit = (bool)levelData["isEdit"];
		if (isEdit)
		{
			// Only isEdit is read on this path, so CheckUnlockItem can unlock everything before
			// currentlevel is needed.
			CheckUnlockItem();
		}
		addMoveCount = (int)levelData["addMoveCount"];
		// Each handler added here has a matching removal in OnLeaveScene; adding one without the
		// other leaves a stale handler on the controller or the static wallet callback.
		puzzleCtrl.onPuzzleClearStart += OnClearStart;
		puzzleCtrl.onPuzzleClear += OnClear;
		puzzleCtrl.onPuzzleFail += OnFail;
		puzzleCtrl.onRemainCount += OnRemainCount;
		puzzleCtrl.onMoveLeft += OnMoveLeft;
		puzzleCtrl.onClearRemainCount += OnClearRemainCount;
		puzzleCtrl.onPuzzleReady += OnPuzzleReady;
		puzzleCtrl.onItemReset += SetItemActive;
		puzzleCtrl.onFireReset += SetFireActive;
		puzzleCtrl.onUseItem += OnUseItem;
		puzzleCtrl.onBoosterFire += OnBoosterFire;
		puzzleCtrl.onBoosterBeam += OnBoosterBeam;
		puzzleCtrl.onClearAnimation += OnClearAnimation;
		Wallet.itemChangedCallback += OnChangedItem;
	}

	public void OnLeaveScene()
	{
		puzzleCtrl.onPuzzleClearStart -= OnClearStart;
		puzzleCtrl.onPuzzleClear -= OnClear;
		puzzleCtrl.onPuzzleFail -= OnFail;
		puzzleCtrl.onRemainCount -= OnRemainCount;
		puzzleCtrl.onMoveLeft -= OnMoveLeft;
		puzzleCtrl.onClearRemainCount -= OnClearRemainCount;
		puzzleCtrl.onPuzzleReady -= OnPuzzleReady;
		puzzleCtrl.onItemReset -= SetItemActive;
		puzzleCtrl.onFireReset -= SetFireActive;
		puzzleCtrl.onUseItem -= OnUseItem;
		puzzleCtrl.onBoosterFire -= OnBoosterFire;
		puzzleCtrl.onBoosterBeam -= OnBoosterBeam;
		puzzleCtrl.onClearAnimation -= OnClearAnimation;
		Wallet.itemChangedCallback -= OnChangedItem;
		// Restores the background music on the way out, as Continue and LoadLevel also do.
		SingletonMonoBehaviour<Director>.Instance.BGMSetting();
	}

	private Bounds GetRenderBound(GameObject go)
	{
		// Starting from a zero-size box at the object's position means the result always contains
		// that point, even when no child renderer exists.
		Bounds result = new Bounds(go.transform.position, Vector3.zero);
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
		{
			result.Encapsulate(renderer.bounds);
		}
		return result;
	}

	private void OnClickItemCancel()
	{
		puzzleCtrl.ItemCancel();
	}

	private void OnClickBallChange()
	{
		// Counted before the swap so DwattEnd can report how many swaps the attempt used.
		ballChangeCount++;
		puzzleCtrl.BallChange();
	}

	/// <summary>
	/// Same guard order as the other item buttons: the item must be unlocked, the game playing and
	/// the shooter idle, otherwise the click is ignored. The sound plays before the payment path is
	/// chosen, so it also plays when the store opens.
	/// </summary>
	private void OnClickFire()
	{
		if (!puzzleCtrl.isUnlockFire)
		{
			return;
		}
		if (puzzleCtrl.State != GAMESTATE.PLAY)
		{
			return;
		}
		if (puzzleCtrl.shooterState != ShooterState.Stay)
		{
			return;
		}
		BMSoundHelper.Play("item_fire");
		// An earned booster bubble is spent first with BallFire(false); wallet items and store
		// purchases use BallFire(true). The first booster use clears a saved flag and asks for
		// tutorial step 2.
		if (puzzleCtrl.hasFireBubble)
		{
			puzzleCtrl.BallFire(false);
			if (DataContainer<Data.Root>.Data.userdata.record.isFirstFireBooster)
			{
				DataContainer<Data.Root>.Data.userdata.record.isFirstFireBooster = false;
				DataContainer<Data.Root>.Data.userdata.SaveContext();
			}
			ShowTutorial(2);
		}
		else if (Wallet.GetItemCount("fire") > 0)
		{
			puzzleCtrl.BallFire(true);
		}
		else
		{
			// With no stock the store popup is queued, and the item is armed only if its callback
			// reports a purchase.
			Scene.QueuePopup("ItemStorePopup", BubbleItems.Fire, delegate(object isBuy)
			{
				if ((bool)isBuy)
				{
					puzzleCtrl.BallFire(true);
				}
			});
		}
	}

	private void OnClickLightning()
	{
		if (!puzzleCtrl.isUnlockLightning)
		{
			return;
		}
		if (puzzleCtrl.State != GAMESTATE.PLAY)
		{
			return;
		}
		if (puzzleCtrl.shooterState != ShooterState.Stay)
		{
			return;
		}
		// Unlike fire and beam, lightning is refused while it is already the loaded item, so a
		// second tap cannot spend another one.
		if (IsActive(BubbleType.Lightning))
		{
			return;
		}
		BMSoundHelper.Play("item_lightning");
		// levelNumber 18 is Level_19, the first level where CheckUnlockItem unlocks lightning, so
		// there it is armed without needing wallet stock.
		if (currentlevel.levelNumber == 18 || Wallet.GetItemCount("lightning") > 0)
		{
			puzzleCtrl.BallLightning(true);
		}
		else
		{
			Scene.QueuePopup("ItemStorePopup", BubbleItems.Lightning, delegate(object isBuy)
			{
				if ((bool)isBuy)
				{
					puzzleCtrl.BallLightning(true);
				}
			});
		}
	}

	private void OnClickRainbow()
	{
		if (!puzzleCtrl.isUnlockRainbow)
		{
			return;
		}
		if (puzzleCtrl.State != GAMESTATE.PLAY)
		{
			return;
		}
		if (puzzleCtrl.shooterState != ShooterState.Stay)
		{
			return;
		}
		if (IsActive(BubbleType.Rainbow))
		{
			return;
		}
		BMSoundHelper.Play("item_rainbow");
		// levelNumber 11 is Level_12, the first level with rainbow unlocked, so it is free there
		// in the same way as lightning on Level_19.
		if (currentlevel.levelNumber == 11 || Wallet.GetItemCount("rainbow") > 0)
		{
			puzzleCtrl.BallRainbow(true);
		}
		else
		{
			Scene.QueuePopup("ItemStorePopup", BubbleItems.Rainbow, delegate(object isBuy)
			{
				if ((bool)isBuy)
				{
					puzzleCtrl.BallRainbow(true);
				}
			});
		}
	}

	private void OnClickBeam()
	{
		if (!puzzleCtrl.isUnlockBeam)
		{
			return;
		}
		if (puzzleCtrl.State != GAMESTATE.PLAY)
		{
			return;
		}
		if (puzzleCtrl.shooterState != ShooterState.Stay)
		{
			return;
		}
		BMSoundHelper.Play("item_firecracker");
		// Follows the fire pattern: a held beam booster is spent first, its first use clears a
		// saved flag and requests tutorial step 4.
		if (puzzleCtrl.hasBeamBubble)
		{
			puzzleCtrl.BallBeam(false);
			if (DataContainer<Data.Root>.Data.userdata.record.isFirstBeamBooster)
			{
				DataContainer<Data.Root>.Data.userdata.record.isFirstBeamBooster = false;
				DataContainer<Data.Root>.Data.userdata.SaveContext();
			}
			ShowTutorial(4);
		}
		else if (Wallet.GetItemCount("beam") > 0)
		{
			puzzleCtrl.BallBeam(true);
		}
		else
		{
			Scene.QueuePopup("ItemStorePopup", BubbleItems.Beam, delegate(object isBuy)
			{
				if ((bool)isBuy)
				{
					puzzleCtrl.BallBeam(true);
				}
			});
		}
	}

	private void OnClickAddMove()
	{
		if (puzzleCtrl.shooterState != ShooterState.Stay)
		{
			return;
		}
		BMSoundHelper.Play("common_button");
		// A confirmed popup continues with 10 extra moves; Continue logs that count as the plain
		// "Continue" item.
		Scene.QueuePopup("MoreBubblesPopup", null, delegate(object isOk)
		{
			if ((bool)isOk)
			{
				Continue(10);
			}
		});
	}

	private void OnClickPause()
	{
		if (puzzleCtrl.shooterState != ShooterState.Stay)
		{
			return;
		}
		if (puzzleCtrl.State != GAMESTATE.PLAY)
		{
			return;
		}
		BMSoundHelper.Play("common_button");
		ShowPausePopup();
	}

	/// <summary>
	/// Only the four item bubble types can be active; any other type returns false without asking
	/// the controller. The enum is compared by its integer value with CurrentItemType.
	/// </summary>
	private bool IsActive(BubbleType type)
	{
		if (type == BubbleType.Fire || type == BubbleType.Lightning || type == BubbleType.Rainbow || type == BubbleType.Beam)
		{
			if (puzzleCtrl.CurrentItemType() == (int)type)
			{
				return true;
			}
			return false;
		}
		return false;
	}

	private void CheckUnlockItem()
	{
		// Edit mode unlocks all four items whatever the level.
		if (isEdit)
		{
			puzzleCtrl.isUnlockFire = true;
			puzzleCtrl.isUnlockLightning = true;
			puzzleCtrl.isUnlockRainbow = true;
			puzzleCtrl.isUnlockBeam = true;
			return;
		}
		// Thresholds on the displayed level number: fire from Level_2, beam from Level_6, rainbow
		// from Level_12, lightning from Level_19. Example: levelNumber 5 gives 6, so fire and beam
		// unlock while rainbow and lightning stay locked.
		if (currentlevel.levelNumber + 1 < 2)
		{
			puzzleCtrl.isUnlockFire = false;
		}
		else
		{
			puzzleCtrl.isUnlockFire = true;
		}
		if (currentlevel.levelNumber + 1 < 19)
		{
			puzzleCtrl.isUnlockLightning = false;
		}
		else
		{
			puzzleCtrl.isUnlockLightning = true;
		}
		if (currentlevel.levelNumber + 1 < 12)
		{
			puzzleCtrl.isUnlockRainbow = false;
		}
		else
		{
			puzzleCtrl.isUnlockRainbow = true;
		}
		if (currentlevel.levelNumber + 1 < 6)
		{
			puzzleCtrl.isUnlockBeam = false;
		}
		else
		{
			puzzleCtrl.isUnlockBeam = true;
		}
	}

	private void SetFireActive(bool isActive)
	{
		// Refreshes only the fire button with the caller's active state, the current unlock flag
		// and the wallet count.
		fire.SetItemActive(isActive, puzzleCtrl.isUnlockFire, false, Wallet.GetItemCount("fire"));
	}

	/// <summary>
	/// Rebuilds all four buttons from unlock flags, the loaded item and wallet counts. A locked
	/// item is shown inactive, the loaded item inactive but unlocked, a held fire or beam booster
	/// in booster mode, and anything else active. The third argument is true only on the level
	/// where that item is free.
	/// </summary>
	private void SetItemActive()
	{
		if (puzzleCtrl.isUnlockFire)
		{
			if (IsActive(BubbleType.Fire))
			{
				fire.SetItemActive(false, true, false, Wallet.GetItemCount("fire"));
			}
			else if (puzzleCtrl.hasFireBubble)
			{
				fire.SetBooster();
			}
			else
			{
				fire.SetItemActive(true, true, false, Wallet.GetItemCount("fire"));
			}
		}
		else
		{
			fire.SetItemActive(false, false, false, Wallet.GetItemCount("fire"));
		}
		if (puzzleCtrl.isUnlockLightning)
		{
			if (IsActive(BubbleType.Lightning))
			{
				lightning.SetItemActive(false, true, currentlevel.levelNumber == 18, Wallet.GetItemCount("lightning"));
			}
			else
			{
				lightning.SetItemActive(true, true, currentlevel.levelNumber == 18, Wallet.GetItemCount("lightning"));
			}
		}
		else
		{
			lightning.SetItemActive(false, false, currentlevel.levelNumber == 18, Wallet.GetItemCount("lightning"));
		}
		if (puzzleCtrl.isUnlockRainbow)
		{
			if (IsActive(BubbleType.Rainbow))
			{
				rainbow.SetItemActive(false, true, currentlevel.levelNumber == 11, Wallet.GetItemCount("rainbow"));
			}
			else
			{
				rainbow.SetItemActive(true, true, currentlevel.levelNumber == 11, Wallet.GetItemCount("rainbow"));
			}
		}
		else
		{
			rainbow.SetItemActive(false, false, currentlevel.levelNumber == 11, Wallet.GetItemCount("rainbow"));
		}
		if (puzzleCtrl.isUnlockBeam)
		{
			if (IsActive(BubbleType.Beam))
			{
				beam.SetItemActive(false, true, false, Wallet.GetItemCount("beam"));
			}
			else if (puzzleCtrl.hasBeamBubble)
			{
				beam.SetBooster();
			}
			else
			{
				beam.SetItemActive(true, true, false, Wallet.GetItemCount("beam"));
			}
		}
		else
		{
			beam.SetItemActive(false, false, false, Wallet.GetItemCount("beam"));
		}
	}

	private void OnClearStart()
	{
		// Hides the add-move button as soon as clearing starts so it cannot be used during the
		// clear sequence.
		addMove.SetActive(false);
	}

	private void OnClear(ScoreInfo scoreInfo)
	{
		BMSoundHelper.StopBGM();
		// Read before the record is updated, so isMove is true only on the first clear of this
		// level.
		bool isMove = !currentlevel.record.isClear;
		if (!isEdit)
		{
			currentlevel.record.isClear = true;
			// Stars and best score keep the higher of the stored and new values.
			currentlevel.record.starCount = ((currentlevel.record.starCount >= scoreInfo.star) ? currentlevel.record.starCount : scoreInfo.star);
			currentlevel.record.bestScore = ((currentlevel.record.bestScore >= scoreInfo.score) ? currentlevel.record.bestScore : scoreInfo.score);
			currentlevel.SaveContext();
			// Clearing unlocks the next level in the package; at the package's last level
			// NextLevel returns null and nothing is unlocked here, since MoveLevel handles the
			// next package.
			Data.Level level = LevelInfo.NextLevel(DataContainer<Data.Root>.Data.currentPackage, currentlevel);
			if (level != null)
			{
				level.record.locked = false;
				level.SaveContext();
			}
		}
		// The package counts as cleared when the current level is its last one; num is the index
		// within the package, so num + 1 equals levels.Length there. This check runs in edit mode
		// too.
		if (DataContainer<Data.Root>.Data.currentLevel.num + 1 >= DataContainer<Data.Root>.Data.currentPackage.levels.Length && !DataContainer<Data.Root>.Data.currentPackage.record.isClear)
		{
			DataContainer<Data.Root>.Data.currentPackage.record.isClear = true;
			DataContainer<Data.Root>.Data.currentPackage.SaveContext();
		}
		BMSoundHelper.Play("play_clear");
		OnCloseClearRibbonPopup(isMove, scoreInfo);
		DWATTHelper.logEvent("ClearInfo", string.Format("Level_{0}", currentlevel.levelNumber + 1), puzzleCtrl.RemainCount.ToString(), puzzleCtrl.MoveCount.ToString(), scoreInfo.score.ToString());
		DwattEnd(true, scoreInfo.star);
	}

	private void OnFail()
	{
		BMSoundHelper.StopBGM();
		// The popup receives tryCount. STOP ends the attempt; ADDFIVEMOVE continues with 5 moves
		// and a beam shooter; any other result continues with 3 moves. Both continue paths
		// increase tryCount.
		Scene.QueuePopup("ContinuePopup", puzzleCtrl.tryCount, delegate(object result)
		{
			switch ((ContinuePopupHandler.CONTINUEPOPUP_RESULT)result)
			{
			case ContinuePopupHandler.CONTINUEPOPUP_RESULT.STOP:
				NoContinue();
				break;
			case ContinuePopupHandler.CONTINUEPOPUP_RESULT.ADDFIVEMOVE:
				puzzleCtrl.tryCount++;
				Continue(5);
				puzzleCtrl.SetBeamShooter();
				break;
			default:
				puzzleCtrl.tryCount++;
				Continue(3);
				break;
			}
		});
	}

	private void Continue(int addMoveCount)
	{
		SingletonMonoBehaviour<Director>.Instance.BGMSetting();
		// 10 moves come only from the add-move button, so any other count is logged as the
		// rewarded-ads continue.
		if (addMoveCount == 10)
		{
			DWATTHelper.logEvent("Use_Item", "Continue", string.Format("Level_{0}", currentlevel.levelNumber + 1));
		}
		else
		{
			DWATTHelper.logEvent("Use_Item", "Continue_RewardAds", string.Format("Level_{0}", currentlevel.levelNumber + 1));
		}
		// The game is resumed before the moves are added.
		puzzleCtrl.ContinueGame();
		puzzleCtrl.AddMove(addMoveCount);
	}

	private void NoContinue()
	{
		BMSoundHelper.Play("play_fail");
		// After the fail popup opens, isValidOpenExitPopup stays false until LoadLevel sets it
		// back to true.
		isValidOpenExitPopup = false;
		// Both branches behave the same and differ only in the popup name; the postfix "A" selects
		// Fail2Popup.
		if (DataContainer<Data.Root>.GetPostfix() == "A")
		{
			Scene.QueuePopup("Fail2Popup", currentlevel, delegate(object result)
			{
				// The stage event is closed whatever the player picks, before a quit or a replay.
				// RETRY replays plainly and any other result replays with isAddBeam set.
				DwattEnd(false);
				switch ((FAILPOPUP_RESULT)result)
				{
				case FAILPOPUP_RESULT.QUIT:
					if (isEdit)
					{
						Scene.ChangeTo("EditScene");
					}
					else
					{
						// LevelScene is entered with two false flags; MoveLevel passes isMove as
						// the first flag instead.
						object[] paramList = new object[2] { false, false };
						Scene.ChangeTo("LevelScene", paramList);
					}
					break;
				case FAILPOPUP_RESULT.RETRY:
					RePlay(false);
					break;
				default:
					RePlay(true);
					break;
				}
			});
			return;
		}
		Scene.QueuePopup("FailPopup", currentlevel, delegate(object result)
		{
			DwattEnd(false);
			switch ((FAILPOPUP_RESULT)result)
			{
			case FAILPOPUP_RESULT.QUIT:
				if (isEdit)
				{
					Scene.ChangeTo("EditScene");
				}
				else
				{
					object[] paramList = new object[2] { false, false };
					Scene.ChangeTo("LevelScene", paramList);
				}
				break;
			case FAILPOPUP_RESULT.RETRY:
				RePlay(false);
				break;
			default:
				RePlay(true);
				break;
			}
		});
	}

	private void RePlay(bool isAddBeam)
	{
		LoadLevel(isAddBeam);
		// LoadLevel does not reset the move label, so replays set it back to the level's starting
		// move count here.
		remainCount.text = currentlevel.boardCondition.moveCount + string.Empty;
	}

	private void LoadLevel(bool isAddBeam)
	{
		SingletonMonoBehaviour<Director>.Instance.BGMSetting();
		// Resets per-attempt state before loading so a replay starts with zero swaps and the exit
		// popup allowed again.
		ballChangeCount = 0;
		isValidOpenExitPopup = true;
		puzzleCtrl.LoadLevel(currentlevel, isAddBeam);
		addMove.SetActive(false);
		moveLeftAnimator.gameObject.SetActive(false);
		bubbleDropAnimator.gameObject.SetActive(false);
		beamShotAnimator.gameObject.SetActive(false);
		clearAnimator.gameObject.SetActive(false);
		firework.SetActive(false);
		// Anchors the bottom bar, then drops it 4 units; OnPuzzleReady tweens it back up by the
		// same 4 units.
		BunnyBannerAnchor.SetBottomPosition(bottom);
		bottom.transform.position += Vector3.down * 4f;
		// CheckUnlockItem must come before SetItemActive, which reads the unlock flags.
		CheckUnlockItem();
		SetItemActive();
		// Opens a new stage tracking event for every load, including replays and moving to the
		// next level.
		DwattStart();
	}

	public void GameStart()
	{
		// The special offer is checked before the puzzle starts, then all four tutorial flags are
		// re-armed so each step can show once per start, and step 0 is requested.
		ShowSpecialOffer();
		puzzleCtrl.GameStart();
		isShowTutorialStep1 = true;
		isShowTutorialStep2 = true;
		isShowTutorialStep3 = true;
		isShowTutorialStep4 = true;
		ShowTutorial(0);
	}

	private void OnPuzzleReady()
	{
		Scene.ShowPopup("ReadyRibbonPopup", null, delegate
		{
			GameStart();
		});
		// Slides the bottom bar up 4 units over 0.5 seconds, undoing the drop made in LoadLevel.
		HOTween.To(bottom.transform, 0.5f, new TweenParms().Prop("position", bottom.transform.position + Vector3.up * 4f));
	}

	private void ShowSpecialOffer()
	{
		// The offer is skipped if the offer item is already owned or the offer was opened before.
		// Otherwise it opens when isFirstCoinPoor is false or from levelNumber 15 (Level_16) on,
		// and is then marked opened and saved so it appears once.
		if (Wallet.GetItemCount("specialoffer1") > 0)
		{
			return;
		}
		if (DataContainer<Data.Root>.Data.userdata.record.isOpendSpecialOffer)
		{
			return;
		}
		if (!DataContainer<Data.Root>.Data.userdata.record.isFirstCoinPoor || DataContainer<Data.Root>.Data.currentLevel.levelNumber >= 15)
		{
			DataContainer<Data.Root>.Data.userdata.record.isOpendSpecialOffer = true;
			// Stores an impression time three days ahead as a formatted local-time string and
			// registers the alarm.
			DataContainer<Data.Root>.Data.userdata.record.specialOfferImpressionTime = DateTime.Now.AddDays(3.0).ToString("yyyy/MM/dd HH:mm:ss");
			DataContainer<Data.Root>.Data.userdata.SaveContext();
			BunnyPopAlarm.RegisterSpecialOfferAlarm();
			Scene.ShowPopup("SpecialOfferPopup", null, delegate
			{
			});
		}
	}

	public void ShowTutorial(int step)
	{
		// A request made while a tutorial popup is open is dropped, and the shooter state is left
		// as it is.
		if (!Scene.IsPopupOpen("TutorialPopup"))
		{
			StartCoroutine(CoShowTutorial(step));
		}
	}

	private IEnumerator CoShowTutorial(int step)
	{
		// The shooter state is captured so the popup callback can restore it. Steps 1 to 4 lock
		// the shooter with None the first time and set it to Stay on repeats; steps 0 and 5 have
		// no flag.
		ShooterState tempShooterState = puzzleCtrl.shooterState;
		if (step == 1)
		{
			if (!isShowTutorialStep1)
			{
				puzzleCtrl.shooterState = ShooterState.Stay;
				yield break;
			}
			isShowTutorialStep1 = false;
			puzzleCtrl.shooterState = ShooterState.None;
		}
		else if (step == 2)
		{
			if (!isShowTutorialStep2)
			{
				puzzleCtrl.shooterState = ShooterState.Stay;
				yield break;
			}
			isShowTutorialStep2 = false;
			puzzleCtrl.shooterState = ShooterState.None;
		}
		else if (step == 3)
		{
			if (!isShowTutorialStep3)
			{
				puzzleCtrl.shooterState = ShooterState.Stay;
				yield break;
			}
			isShowTutorialStep3 = false;
			puzzleCtrl.shooterState = ShooterState.None;
		}
		else if (step == 4)
		{
			if (!isShowTutorialStep4)
			{
				puzzleCtrl.shooterState = ShooterState.Stay;
				yield break;
			}
			isShowTutorialStep4 = false;
			puzzleCtrl.shooterState = ShooterState.None;
		}
		// Tutorials are looked up by displayed level number and step. With none found, or in edit
		// mode, the shooter is released to Stay.
		TutorialInfo.Tutorial tutorial = TutorialInfo.GetTutorial(currentlevel.levelNumber + 1, step);
		if (tutorial != null && !isEdit)
		{
			if (step == 1)
			{
				// Step 1 waits 3 seconds before its popup appears.
				yield return new WaitForSeconds(3f);
			}
			GameObject target = null;
			// The arrow type picks the object to point at; an unknown type leaves the target null
			// and the popup still opens.
			if (tutorial.arrowType.Equals("guide"))
			{
				target = puzzleCtrl.currentPosition;
			}
			else if (tutorial.arrowType.Equals("guide2"))
			{
				target = leftLine.gameObject;
			}
			else if (tutorial.arrowType.Equals("shooter"))
			{
				target = puzzleCtrl.currentPosition;
			}
			else if (tutorial.arrowType.Equals("point"))
			{
				target = puzzleCtrl.GetGridPointGameObject(tutorial.point).gameObject;
			}
			else if (tutorial.arrowType.Equals("switch"))
			{
				target = boxTutorialPosition;
			}
			else if (tutorial.arrowType.Equals("fire"))
			{
				target = fire.gameObject;
			}
			else if (tutorial.arrowType.Equals("lightning"))
			{
				target = lightning.gameObject;
			}
			else if (tutorial.arrowType.Equals("rainbow"))
			{
				target = rainbow.gameObject;
			}
			else if (tutorial.arrowType.Equals("beam"))
			{
				target = beam.gameObject;
			}
			// The popup expects the tutorial, the camera and the target in this order.
			object[] paramList = new object[3] { tutorial, cam, target };
			Scene.QueuePopup("TutorialPopup", paramList, delegate
			{
				puzzleCtrl.shooterState = tempShooterState;
				// Only None or Stay are expected here. Any other captured state is
				// logged but still restored.
				if (tempShooterState != ShooterState.None && tempShooterState != ShooterState.Stay)
				{
					Debug.LogError("error " + tempShooterState);
				}
				if (tempShooterState == ShooterState.None)
				{
					puzzleCtrl.shooterState = ShooterState.Stay;
				}
				// A switch tutorial performs the swap itself, which also increases
				// ballChangeCount.
				if (tutorial.arrowType.Equals("switch"))
				{
					OnClickBallChange();
				}
				else if (tutorial.num == 12 && tutorial.step == 0)
				{
					if (!DataContainer<Data.Root>.Data.userdata.record.isUnlockRainbowItem)
					{
						Wallet.Gain("rainbow", 2, "UNLOCK");
						DataContainer<Data.Root>.Data.userdata.record.isUnlockRainbowItem = true;
						DataContainer<Data.Root>.Data.userdata.SaveContext();
					}
					puzzleCtrl.BallRainbow(false);
					ShowTutorial(5);
				}
				else if (tutorial.num == 19 && tutorial.step == 0)
				{
					if (!DataContainer<Data.Root>.Data.userdata.record.isUnlockLightningItem)
					{
						Wallet.Gain("lightning", 2, "UNLOCK");
						DataContainer<Data.Root>.Data.userdata.record.isUnlockLightningItem = true;
						DataContainer<Data.Root>.Data.userdata.SaveContext();
					}
					puzzleCtrl.BallLightning(false);
					ShowTutorial(5);
				}
			});
		}
		else
		{
			puzzleCtrl.shooterState = ShooterState.Stay;
		}
	}

	private void OnRemainCount(int count)
	{
		remainCount.text = count + string.Empty;
	}

	private void OnMoveLeft(int count)
	{
		// The add-move button shows for 1 to 10 moves left and hides at 0 or above 10. Exactly 10
		// also plays the warning animation and sound once.
		if (count <= 10 && count != 0)
		{
			addMove.SetActive(true);
		}
		else
		{
			addMove.SetActive(false);
		}
		if (count == 10)
		{
			moveLeftAnimator.gameObject.SetActive(true);
			moveLeftAnimator.Play("play");
			BMSoundHelper.Play("play_10move");
			StartCoroutine(CoWaitAnimation(moveLeftAnimator));
		}
	}

	private void OnClearRemainCount(int count)
	{
		remainCount.text = count + string.Empty;
	}

	private void OnCloseClearRibbonPopup(bool isMove, ScoreInfo scoreInfo)
	{
		// The clear popup expects the level, score, first-clear flag and edit flag in this order.
		object[] paramList = new object[4] { currentlevel, scoreInfo, isMove, isEdit };
		isValidOpenExitPopup = false;
		int levelNum = currentlevel.levelNumber + 1;
		// This tracking event fires only on the first clear of Level_1 or Level_21, with the event
		// name built from the level number.
		if (isMove && (levelNum == 1 || levelNum == 21))
		{
			string eventName = string.Format("af_level{0}", levelNum);
			Dictionary<string, string> eventValue = new Dictionary<string, string>
			{
				{ eventName, "1" }
			};
			AppsFlyer.trackRichEvent(eventName, eventValue);
		}
		// The postfix selects Clear2Popup for "A", otherwise ClearPopup; both route the chosen
		// ClearType to OnCloseClearPopup.
		if (DataContainer<Data.Root>.GetPostfix() == "A")
		{
			Scene.QueuePopup("Clear2Popup", paramList, delegate(object type)
			{
				OnCloseClearPopup((ClearType)type, isMove);
			});
		}
		else
		{
			Scene.QueuePopup("ClearPopup", paramList, delegate(object type)
			{
				OnCloseClearPopup((ClearType)type, isMove);
			});
		}
	}

	private void OnCloseClearPopup(ClearType type, bool isMove)
	{
		if (isEdit)
		{
			// In edit mode, the last level of the package always returns to EditScene, whatever
			// was chosen. Otherwise Next loads the following level by index and reloads the scene
			// data.
			if (DataContainer<Data.Root>.Data.currentLevel.num >= DataContainer<Data.Root>.Data.currentPackage.levels.Length - 1)
			{
				Scene.ChangeTo("EditScene");
				return;
			}
			switch (type)
			{
			case ClearType.Next:
				DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[DataContainer<Data.Root>.Data.currentLevel.num + 1];
				DoDataExchange();
				break;
			case ClearType.Close:
				Scene.ChangeTo("EditScene");
				break;
			case ClearType.Replay:
				RePlay(false);
				break;
			}
		}
		else
		{
			MoveLevel(type, isMove);
		}
	}

	private void MoveLevel(ClearType type, bool isMove)
	{
		// Replay reloads the same level before anything else. Otherwise the next level is the
		// following one in the package or the first level of the next package; with neither, it
		// returns to LevelScene.
		if (type == ClearType.Replay)
		{
			RePlay(false);
			return;
		}
		Data.Package package = DataContainer<Data.Root>.Data.currentPackage;
		Data.Level level = LevelInfo.NextLevel(DataContainer<Data.Root>.Data.currentPackage, currentlevel);
		if (level == null)
		{
			package = PackageInfo.NextPackage(DataContainer<Data.Root>.Data.currentPackage);
			if (package == null)
			{
				object[] paramList = new object[2] { isMove, false };
				Scene.ChangeTo("LevelScene", paramList);
				return;
			}
			level = package.levels[0];
		}
		// Reaching a locked package unlocks both the package and its target level and saves them.
		if (package.record.locked)
		{
			package.record.locked = false;
			package.SaveContext();
			level.record.locked = false;
			level.SaveContext();
		}
		// Close leaves the current package and level unchanged; Next makes the target current and
		// reloads through DoDataExchange.
		if (type == ClearType.Close)
		{
			object[] paramList = new object[2] { isMove, false };
			Scene.ChangeTo("LevelScene", paramList);
		}
		else if (type == ClearType.Next)
		{
			DataContainer<Data.Root>.Data.currentPackage = package;
			DataContainer<Data.Root>.Data.currentLevel = level;
			DoDataExchange();
		}
	}

	private void OnChangedItem(InventoryItem item, int count)
	{
		// Any wallet change redraws all four buttons so the shown counts stay current.
		SetItemActive();
	}

	private void OnUseItem(string item, bool isCombo)
	{
		// Item use is logged under "Use_Item" or "Combo_Item" depending on the combo flag.
		if (!isCombo)
		{
			DWATTHelper.logEvent("Use_Item", item, string.Format("Level_{0}", currentlevel.levelNumber + 1));
		}
		else
		{
			DWATTHelper.logEvent("Combo_Item", item, string.Format("Level_{0}", currentlevel.levelNumber + 1));
		}
	}

	private void OnBoosterFire()
	{
		bubbleDropAnimator.gameObject.SetActive(true);
		bubbleDropAnimator.Play("play");
		StartCoroutine(CoWaitAnimation(bubbleDropAnimator));
	}

	private void OnBoosterBeam()
	{
		beamShotAnimator.gameObject.SetActive(true);
		beamShotAnimator.Play("play");
		StartCoroutine(CoWaitAnimation(beamShotAnimator));
	}

	private void OnClearAnimation()
	{
		StartCoroutine(CoClearAnimation());
	}

	private IEnumerator CoClearAnimation()
	{
		clearAnimator.gameObject.SetActive(true);
		clearAnimator.Play("play");
		// The firework starts 0.4 seconds after the clear animation.
		yield return new WaitForSeconds(0.4f);
		firework.SetActive(true);
	}

	private IEnumerator CoWaitAnimation(Animator animator)
	{
		// The first wait lets the animator begin the state set by Play before it is sampled; the
		// object is hidden once the first loop completes.
		do
		{
			yield return null;
		}
		while (AnimatorIsPlaying(animator));
		animator.gameObject.SetActive(false);
	}

	private bool AnimatorIsPlaying(Animator animator)
	{
		// normalizedTime counts completed loops plus the fraction of the current one, so playback
		// counts as finished once the first loop is complete, whatever the clip's length.
		return 1 > animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	private void DwattStart()
	{
		DWATTHelper.startStageEvent(string.Format("Level_{0}", currentlevel.levelNumber + 1));
		isProgressLevel = true;
	}

	private void DwattEnd(bool isSuccess, int starCount = -1)
	{
		// The stage event is ended only while one is open, with the star count only on success.
		// The swap count is logged on every call.
		if (isProgressLevel)
		{
			if (isSuccess)
			{
				DWATTHelper.endStageEvent(true, starCount);
			}
			else
			{
				DWATTHelper.endStageEvent(false);
			}
			isProgressLevel = false;
		}
		DWATTHelper.logEvent("BallChangeCount", string.Format("Level_{0}", currentlevel.levelNumber + 1), ballChangeCount);
	}

	private void OnEscape()
	{
		// Escape does nothing unless the shooter is idle; aiming is turned off before the pause
		// popup opens.
		if (puzzleCtrl.shooterState == ShooterState.Stay)
		{
			puzzleCtrl.SetAimDisable();
			ShowPausePopup();
		}
	}

	private void ShowPausePopup()
	{
		// QUIT leaves to EditScene or LevelScene and closes the stage event. RETRY closes it
		// before replaying so LoadLevel can open a fresh one. Other results do nothing here.
		Scene.QueuePopup("SettingPopup", "Pause", delegate(object result)
		{
			switch ((SettingPopupHandler.PAUSE_RESULT)result)
			{
			case SettingPopupHandler.PAUSE_RESULT.QUIT:
				if (isEdit)
				{
					Scene.ChangeTo("EditScene");
				}
				else
				{
					object[] paramList = new object[2] { false, false };
					Scene.ChangeTo("LevelScene", paramList);
				}
				DwattEnd(false);
				break;
			case SettingPopupHandler.PAUSE_RESULT.RETRY:
				DwattEnd(false);
				RePlay(false);
				break;
			}
		});
	}
}
