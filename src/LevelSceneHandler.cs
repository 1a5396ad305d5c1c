/*
 * Runs a scrollable level-select map. On entry it builds one ThemeItem per package, sizes the
 * scroll area from the total level count, and chooses a current package and level when none is
 * set. CoUpdateThemeItems lays out pooled level buttons and path lines for the viewed package and
 * its direct neighbours, and hands the others back through BMPool. Scrolling changes
 * viewThemeIndex, which starts a new layout pass. Clicking a level unlocks it, makes it current
 * and queues a ready popup; that popup's callback can switch to the play scene and always lays the
 * map out again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class LevelSceneHandler : MonoBehaviour, IGameScene
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public tk2dUIScrollableArea scroll;

	public GameObject levelCurtain;

	public GameObject scrollTop;
	public GameObject scrollBottom;
	public GameObject comingsoon;
	public GameObject curScrollPos;

	/// <summary>
	/// True from OnEnterScene or Refresh until the first CoUpdateThemeItems pass finishes. While
	/// true, OnScroll does nothing, and that pass jumps the scroll to the current level.
	/// </summary>
	bool isEnter = true;

	int viewThemeIndex = 0;
	float prevScrollValue;
	/// <summary>
	/// Keys of packages whose items are laid out. It holds viewThemeIndex ±1, plus the previously
	/// viewed package for one frame.
	/// </summary>
	List<int> viewThemeIndexs = new List<int>();

	/// <summary>
	/// Keyed by package array position 0..n-1, so loops over themeItems.Count can index it
	/// directly.
	/// </summary>
	Dictionary<int, ThemeItem> themeItems = new Dictionary<int, ThemeItem>();

	public void DoDataExchange()
	{

	}

	public void OnEnterScene(object param)
	{
		Scene.ClearHistory();

		levelCurtain.SetActive(false);

		MakeThemeItems();

		// Current package and level are picked only when no package is set. A stored package keeps
		// whatever current level it already has.
		if (DataContainer<Data.Root>.Data.currentPackage == null)
		{
			SetCurrentPackage();

			if(DataContainer<Data.Root>.Data.currentLevel == null)
			{
				SetCurrentLevel();
			}
		}
		// The package's index is used as a themeItems key, so it must equal the package's array
		// position.
		viewThemeIndex = DataContainer<Data.Root>.Data.currentPackage.index;
			
		isEnter = true;
		// Passing the viewed index as the previous one means no package is held back for an extra
		// frame.
		StartCoroutine(CoUpdateThemeItems(viewThemeIndex));

		ShowDailyPopup();

		Scene.ShowOverlay("SettingOverlay", null);
		
	}

	public void OnLeaveScene()
	{
		levelCurtain.SetActive(false);
		Scene.CloseOverlay("SettingOverlay");
	}

	void ShowDailyPopup()
	{
		// The daily popup stays hidden until the fifth level of the first package is cleared.
		if(!DataContainer<Data.Root>.Data.packages[0].levels[4].record.isClear)
		{
			return;
		}

		// The stored value is seven comma-separated flags, defaulting to all "0". When all seven
		// are "1", no popup is queued.
		string showPopup = PlayerPrefs.GetString("REWARD","0,0,0,0,0,0,0");

		if (showPopup == "1,1,1,1,1,1,1")
		{
			return;
		}

		string rewardTime = PlayerPrefs.GetString("REWARD_TIME", "NONE");

		if (rewardTime.Equals("NONE"))
		{
			Scene.QueuePopup("DailyPopup", null, delegate (object result) { });
			return;
		}


		// Formatting and parsing again drops the time of day. Saved yesterday at 23:00 gives 1 day
		// and the popup shows; saved earlier today gives 0 days and it does not.
		rewardTime = DateTime.Parse(rewardTime).ToString("yyyy/MM/dd");

		if ((DateTime.Today - DateTime.Parse(rewardTime)).Days > 0)
		{
			Scene.QueuePopup("DailyPopup", null, delegate (object result) { });
		}
	}

	/// <summary>
	/// Picks the last unlocked package in array order, which is the furthest one reached; the first
	/// if none is (a data set not played yet).
	/// </summary>
	void SetCurrentPackage()
	{
		Data.Package pkg = DataContainer<Data.Root>.Data.packages[0];

		for (int i = 0, count = DataContainer<Data.Root>.Data.packages.Length; i < count; i++)
		{
			if (DataContainer<Data.Root>.Data.packages[i].record.locked == false)
			{
				pkg = DataContainer<Data.Root>.Data.packages[i];
			}
		}

		Debugger.Assert(pkg != null);

		DataContainer<Data.Root>.Data.currentPackage = pkg;
	}

	/// <summary>
	/// Takes the num of the last unlocked level and uses it as an array index, so num must equal
	/// the level's position. With nothing unlocked, level 0 is chosen.
	/// </summary>
	void SetCurrentLevel()
	{
		if (DataContainer<Data.Root>.Data.currentPackage == null)
		{
			SetCurrentPackage();
		}

		int level = 0;
		for (int i = 0; i < DataContainer<Data.Root>.Data.currentPackage.levels.Length; i++)
		{
			if(DataContainer<Data.Root>.Data.currentPackage.levels[i].record.locked == false)
			{
				level = DataContainer<Data.Root>.Data.currentPackage.levels[i].num;
			}
		}
			
		DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[level];

		Debugger.Assert(DataContainer<Data.Root>.Data.currentLevel != null);
	}

	/// <summary>
	/// Builds only once per handler. Later entries reuse the items, and Refresh is what rebuilds
	/// them.
	/// </summary>
	void MakeThemeItems()
	{
		if(themeItems.Count > 0)
		{
			return;
		}

		int totalCount = 0;

		for (int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++)
		{
			ThemeItem item = new ThemeItem();
			item.Setup(scroll.contentContainer, DataContainer<Data.Root>.Data.packages[i]);
			themeItems.Add(i, item);

			totalCount += DataContainer<Data.Root>.Data.packages[i].levels.Length;
		}

		// Length is one padY per row of six levels, plus 6. For example, 80 levels give
		// ceil(80/6)=14 rows, and 14*6.1+6 = 91.4.
		scroll.ContentLength = Mathf.Abs(themeItems[0].padY * Mathf.CeilToInt(totalCount / 6f)) + 6f;
		scroll.VisibleAreaLength = scrollTop.transform.position.y - scrollBottom.transform.position.y;

		// Places the coming-soon marker at the far end of the content.
		comingsoon.transform.localPosition = new Vector3(0, scroll.ContentLength, -5);
	}

	/// <summary>
	/// The window is viewThemeIndex ±1, clamped to the package range. With 5 packages, index 2
	/// gives 1,2,3 and index 0 gives 0,1.
	/// </summary>
	IEnumerator CoUpdateThemeItems(int prevViewThemeIndex)
	{
		List<int> updateThemeIndexs = new List<int>();

		for (int i = Mathf.Max(viewThemeIndex - 1, 0), cnt = Mathf.Min(viewThemeIndex + 1, DataContainer<Data.Root>.Data.packages.Length - 1); i <= cnt ; i++)
		{
			updateThemeIndexs.Add(i);
		}

		int currentThemeItemIndex = -1;
		// Packages leaving the window are abandoned at once, except the previously viewed one,
		// which is released only after the next frame. i-- makes up for the removal so the next
		// entry is not skipped.
		for (int i = 0; i < viewThemeIndexs.Count; i++)
		{
			if (!updateThemeIndexs.Contains(viewThemeIndexs[i]))
			{
				if (viewThemeIndexs[i] == prevViewThemeIndex)
				{
					currentThemeItemIndex = viewThemeIndexs[i];
				}
				else
				{
					themeItems[viewThemeIndexs[i]].Abandon();
					viewThemeIndexs.Remove(viewThemeIndexs[i--]);
				}
			}
		}

		yield return null;

		if(currentThemeItemIndex > -1)
		{
			themeItems[currentThemeItemIndex].Abandon();
			viewThemeIndexs.Remove(currentThemeItemIndex);
		}
		
		// True when nothing stayed laid out, as on the first entry. Only then do CoUpdate calls
		// spread their pool fetches over frames.
		bool isFirst = (viewThemeIndexs.Count == 0);

		// A high current level (15 and up) builds the viewed package in reverse, so its top levels
		// come first. A low one builds forward with frame waits. Anything else builds forward in a
		// single frame.
		if(DataContainer<Data.Root>.Data.currentLevel.num > 14)
		{
			StartCoroutine(themeItems[viewThemeIndex].CoUpdate(isFirst, -1, 10));
		}
		else if (DataContainer<Data.Root>.Data.currentLevel.num < 5)
		{
			StartCoroutine(themeItems[viewThemeIndex].CoUpdate(isFirst, 1, 10));
		}
		else
		{
			StartCoroutine(themeItems[viewThemeIndex].CoUpdate(false, 0, 20));
		}
			

		for (int i = 0, count = updateThemeIndexs.Count; i < count; i++)
		{
			if(updateThemeIndexs[i] != viewThemeIndex)
			{
				// Neighbours are built starting from the end nearest the current level. That means
				// forward for the package above when the level is high, reverse for the one below
				// when it is low. Otherwise the sign of the index gap picks the direction, with
				// waitCount 3.
				if (DataContainer<Data.Root>.Data.currentLevel.num > 14 && updateThemeIndexs[i] - viewThemeIndex > 0)
				{
					StartCoroutine(themeItems[updateThemeIndexs[i]].CoUpdate(isFirst, 1, 10));
				}
				else if (DataContainer<Data.Root>.Data.currentLevel.num < 5 && updateThemeIndexs[i] - viewThemeIndex < 0)
				{
					StartCoroutine(themeItems[updateThemeIndexs[i]].CoUpdate(isFirst, -1, 10));
				}
				else
				{
					StartCoroutine(themeItems[updateThemeIndexs[i]].CoUpdate(isFirst, updateThemeIndexs[i] - viewThemeIndex, 3));
				}
			}	
				
			if (!viewThemeIndexs.Contains(updateThemeIndexs[i]))
			{
				viewThemeIndexs.Add(updateThemeIndexs[i]);
			}
		}

		if(isEnter)
		{
			float jumpToY = 0f;

			if (DataContainer<Data.Root>.Data.currentLevel.num > 14)
			{
				// The reverse build stores level 19 at levelItems[0], so level 17 is found at
				// levelItems[2]. This holds for 20-level packages.
				jumpToY = themeItems[DataContainer<Data.Root>.Data.currentPackage.index].levelItems[(19 - DataContainer<Data.Root>.Data.currentLevel.num)].transform.localPosition.y - 9f;
			}
			else
			{
				jumpToY = themeItems[DataContainer<Data.Root>.Data.currentPackage.index].levelItems[DataContainer<Data.Root>.Data.currentLevel.num].transform.localPosition.y - 9f;
			}

			// Turns a content y into a 0..1 scroll value. For example, y 40 gives 31 after the
			// offset; divided by 91.4 minus a visible length of 20, that is about 0.434.
			scroll.Value = jumpToY / (scroll.ContentLength - scroll.VisibleAreaLength);
		}

		isEnter = false;

		yield return null;
	}

	/// <summary>
	/// Ignored during the entry jump. prevScrollValue is not updated then, so the first real scroll
	/// is compared with the older value.
	/// </summary>
	void OnScroll()
	{
		if(isEnter)
		{
			return;
		}

		float dt = Mathf.Abs(prevScrollValue - scroll.Value);
		if (prevScrollValue != scroll.Value)
		{
			if(!isEnter && dt > 0.0001f)
			{
				// Any noticeable movement hides the setting overlay.
				Scene.SendMessage<SettingOverlayHandler>("HideOverlay");
			}

			
			for (int i = 0, count = themeItems.Count; i < count; i++)
			{
				// The first package whose laid-out items span the marker's world y becomes the
				// viewed one. Packages with no items never match.
				if (themeItems[i].IsViewTheme(curScrollPos.transform.position.y))
				{
					if (viewThemeIndex != i)
					{
						int prevThemeIndex = viewThemeIndex;
						viewThemeIndex = i;
						StartCoroutine(CoUpdateThemeItems(prevThemeIndex));
					}
					break;
				}
			}

			prevScrollValue = scroll.Value;
		}
	}

	/// <summary>
	/// A locked package or level is unlocked and saved before it becomes current.
	/// </summary>
	public void OnClickLevel(Data.Package clickpackage, Data.Level clicklevel)
	{
		if (clickpackage.record.locked)
		{
			clickpackage.record.locked = false;
			clickpackage.SaveContext();
		}

		if (clicklevel.record.locked)
		{
			clicklevel.record.locked = false;
			clicklevel.SaveContext();
		}

		DataContainer<Data.Root>.Data.currentPackage = clickpackage;
		DataContainer<Data.Root>.Data.currentLevel = clicklevel;

		ReadyPopup(clicklevel);
	}

	/// <summary>
	/// Unlike MakeThemeItems, this always rebuilds. It also picks the current package and level
	/// again from the unlock state, replacing any previous choice.
	/// </summary>
	public void Refresh()
	{
		Director.InitLevelNumber();

		for (int i = 0, count = themeItems.Count; i < count; i++)
		{
			themeItems[i].Abandon();
		}

		themeItems.Clear();

		int totalCount = 0;

		for (int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++)
		{
			ThemeItem item = new ThemeItem();
			item.Setup(scroll.contentContainer, DataContainer<Data.Root>.Data.packages[i]);
			themeItems.Add(i, item);

			totalCount += DataContainer<Data.Root>.Data.packages[i].levels.Length;
		}

		scroll.ContentLength = Mathf.Abs(themeItems[0].padY * Mathf.CeilToInt(totalCount / 6f)) + 6f;
		scroll.VisibleAreaLength = scrollTop.transform.position.y - scrollBottom.transform.position.y;

		comingsoon.transform.localPosition = new Vector3(0, scroll.ContentLength, -5);

		SetCurrentPackage();
		viewThemeIndex = DataContainer<Data.Root>.Data.currentPackage.index;
		// The package is already set here, so SetCurrentLevel picks only the level.
		SetCurrentLevel();

		isEnter = true;
		StartCoroutine(CoUpdateThemeItems(viewThemeIndex));
	}

	void ReadyPopup(Data.Level currentLevel)
	{
		Scene.QueuePopup("ReadyPopup", currentLevel, delegate (object _parm)
		{
			// The popup returns a dictionary holding "isPlay" and "addMoveCount". That same
			// dictionary is cleared and refilled as the PlayScene parameters.
			var parm = (Dictionary<string, object>)_parm;
			if ((bool)parm["isPlay"])
			{
				int addCount = (int)parm["addMoveCount"];

				parm.Clear();
				parm.Add("isEdit", false);
				parm.Add("addMoveCount", addCount);
				Scene.ChangeTo("PlayScene", parm);
			}

			// The map is laid out again whether or not play starts.
			StartCoroutine(CoUpdateThemeItems(viewThemeIndex));
		});
	}

	void OnEscape()
	{
		// Escape is ignored while the level curtain is shown. The app quits only on a QUIT result.
		if(levelCurtain.activeSelf)
		{
			return;
		}

		Scene.QueuePopup("ExitPopup", null, delegate (object result)
		{
			if ((ExitPopupHandler.EXIT_RESULT)result == ExitPopupHandler.EXIT_RESULT.QUIT)
			{
				NativeInterface.ApplicationQuit();
			}
		});
	}

	/// <summary>
	/// Holds one package's pooled level buttons and row lines, parented under the scroll content
	/// container.
	/// </summary>
	class ThemeItem
	{
		public Data.Package theme;
		public GameObject contents;
		public List<LevelHandler> levelItems = new List<LevelHandler>();
		public List<GameObject> levelLines = new List<GameObject>();

		/// <summary>
		/// The six slots of one map row. Level n goes to slot n%6, raised by padY*(n/6). For
		/// example, level 8 lands at (3.74, 11.6, -2).
		/// </summary>
		public Vector3[] levelPositions = new Vector3[]{
			new Vector3(-2.06f,4.07f,-2), new Vector3(1,4.07f,-2), new Vector3(3.74f,5.5f,-2),
			new Vector3(1.64f,7.13f,-2), new Vector3(-1.22f,7.13f,-2), new Vector3(-3.87f,8.32f,-2)};

		public float padY = 6.1f;

		public ThemeItem()
		{

		}

		/// <summary>
		/// Only updates unlock state: when the previous package is cleared, this package and its
		/// first level are unlocked and saved.
		/// </summary>
		public void Setup(GameObject contents, Data.Package theme)
		{
			Debugger.Assert(theme != null);

			this.theme = theme;
			this.contents = contents;

			var prevPackage = PackageInfo.PrevPackage(theme);

			if (prevPackage != null)
			{
				if (prevPackage.record.isClear && theme.record.locked)
				{
					theme.record.locked = false;
					theme.SaveContext();

					theme.levels[0].record.locked = false;
					theme.levels[0].SaveContext();
				}
			}
		}

		/// <summary>
		/// Fetches items only beyond those already held, then positions and fills them all. With
		/// isWait and waitCount 10, a new fetch yields a frame at positions 10, 13, 16 and so on,
		/// because each yield raises waitCount by 3.
		/// </summary>
		public IEnumerator CoUpdate(bool isWait, int direction, int waitCount)
		{
			int index = 0;
			int cnt = theme.levels.Length;

			if (direction <= -1)
			{
				for (int i = theme.levels.Length - 1; i >= 0; i--)
				{
					// j counts up while i counts down, so levelItems[0] holds the last level.
					int j = cnt -1 - i;
					if (j >= levelItems.Count)
					{
						var lv = BMPool.GetItem<LevelHandler>("Level", contents.transform);
						levelItems.Add(lv);

						if (isWait && j > 0 && j % waitCount == 0)
						{
							waitCount += 3;
							yield return null;
						}
					}

					levelItems[j].transform.localPosition = levelPositions[theme.levels[i].levelNumber % 6] + new Vector3(0, padY * (theme.levels[i].levelNumber / 6), 0);
					levelItems[j].transform.localScale = new Vector3(1, 1, 1);
					levelItems[j].SetData(theme, theme.levels[i]);

					// Each row's first level gets a line centred in x, 0.95 below the level and
					// 0.2 further back in z.
					if (theme.levels[i].levelNumber % 6 == 0)
					{
						if(index >= levelLines.Count)
						{
							var obj = BMPool.GetItem("LevelLine", contents.transform);
							levelLines.Add(obj);
						}

						Vector3 linePos = levelItems[j].transform.localPosition;
						linePos.x = 0;
						linePos.y -= 0.95f;
						linePos.z += 0.2f;
						levelLines[index].transform.localPosition = linePos;
						levelLines[index].transform.localScale = new Vector3(1, 1, 1);

						index++;
					}
				}
			}
			else
			{
				for (int i = 0; i < cnt; i++)
				{
					if (i >= levelItems.Count)
					{
						var lv = BMPool.GetItem<LevelHandler>("Level", contents.transform);
						levelItems.Add(lv);

						if (isWait && i > 0 && i % waitCount == 0)
						{
							waitCount += 3;
							yield return null;
						}
					}

					levelItems[i].transform.localPosition = levelPositions[theme.levels[i].levelNumber % 6] + new Vector3(0, padY * (theme.levels[i].levelNumber / 6), 0);
					levelItems[i].transform.localScale = new Vector3(1, 1, 1);
					levelItems[i].SetData(theme, theme.levels[i]);

					if (theme.levels[i].levelNumber % 6 == 0)
					{
						// Integer division gives the row, so i=12 uses levelLines[2].
						index = Mathf.CeilToInt(i / 6);

						GameObject obj = null;

						if(index >= levelLines.Count)
						{
							obj = BMPool.GetItem("LevelLine", contents.transform);
							levelLines.Add(obj);
						}

						Vector3 linePos = levelItems[i].transform.localPosition;
						linePos.x = 0;
						linePos.y -= 0.95f;
						linePos.z += 0.2f;
						levelLines[index].transform.localPosition = linePos;
						levelLines[index].transform.localScale = new Vector3(1, 1, 1);
					}
				}
				// index is the top row's line; the end-of-map lines go after it
				index++;
			}

			// The last pack gets two more lines, each one padY above the previous, to extend the
			// path toward the coming-soon marker. The first goes above the top row's line, which is
			// levelLines[0] after the reverse build and levelLines[index - 1] after the forward one.
			if(theme.index == DataContainer<Data.Root>.Data.packages.Length - 1)
			{
				for (int i = 0; i < 2; i++)
				{
					if(index >= levelLines.Count)
					{
						GameObject obj = BMPool.GetItem("LevelLine", contents.transform);
						levelLines.Add(obj);
					}

					Vector3 linePosEnd = levelLines[i == 0 && direction <= -1 ? 0 : index - 1].transform.localPosition;
					linePosEnd.y += padY;
					levelLines[index].transform.localPosition = linePosEnd;
					levelLines[index].transform.localScale = new Vector3(1, 1, 1);

					index++;
				}
			}
		}

		/// <summary>
		/// The reverse build makes the first item the highest, so the y span is checked in either
		/// order.
		/// </summary>
		public bool IsViewTheme(float scrollY)
		{
			if (levelItems.Count == 0)
			{
				return false;
			}

			float first = levelItems[0].transform.position.y;
			float last = levelItems[levelItems.Count - 1].transform.position.y;

			if (first <= scrollY && scrollY <= last)
			{
				return true;
			}
			else if (last <= scrollY && scrollY <= first)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns every item and line to BMPool and empties the lists, so the next CoUpdate
		/// fetches new objects.
		/// </summary>
		public void Abandon()
		{
			for (int i = 0, count = levelItems.Count; i < count; i++)
			{
				BMPool.Abandon(levelItems[i].gameObject);
			}
			levelItems.Clear();

			for (int i = 0, count = levelLines.Count; i < count; i++)
			{
				BMPool.Abandon(levelLines[i].gameObject);
			}
			levelLines.Clear();
		}
	}
}
