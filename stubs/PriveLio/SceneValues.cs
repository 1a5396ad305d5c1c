// Stand-in for the values that only Unity's scene and prefab files hold: a short table,
// an entry a line, each naming the code line that needs it.
using UnityEngine;

public static class SceneValues
{
	public static void Apply(Component c)
	{
		switch (c)
		{
			case PuzzleCtrl p: // PuzzleCtrl.cs:162 curtain off; 1100 the touch area; 3065 the aim dots' sprites; 2292 the board at the top, the shooters 14.1 rows below it
				p.playCurtain.SetActive(false);
				p.transform.localPosition = new Vector3(0, 4.2f, 0);
				p.viewCamera.transform.localPosition = new Vector3(0, -4.2f, -10f);
				var area = new GameObject("touchArea") { tag = "_PlayTouchArea" };
				area.transform.SetParent(p.transform, false);
				area.transform.localPosition = new Vector3(0, -2.8f, 0); // from the screen's top down to pixel 280, above the bottom bar
				area.AddComponent<BoxCollider>().size = new Vector3(Screen.width / 100f, 8.56f, 1);
				for (int i = 0; i < 7; i++) p.directions.Add(new GameObject("directions[" + p.directions.Count + "]"));
				p.directions.ForEach(d => { d.transform.SetParent(p.transform, false); d.AddComponent<tk2dSprite>(); d.SetActive(false); });
				var slots = new[] { p.currentPosition, p.nextPosition, p.thirdPosition, p.fourthPosition }; // 2296: the slots move with the shooter board
				for (int i = 0; i < 4; i++) { slots[i].transform.SetParent(p.shooterBoard.transform, false); slots[i].transform.localPosition = i == 0 ? Vector3.zero : new Vector3(-0.6f * (i + 1), -0.3f, 0); }
				p.dropPosition.transform.localPosition = new Vector3(0, -9f, 0);
				break;
			case LevelSceneHandler l: // LevelSceneHandler.cs:171, 281, 289: the scroll area spans the screen from 9 below its middle (the jump's -9f) and calls OnScroll
				l.scrollTop.transform.localPosition = Vector3.up * 5.68f; l.scrollBottom.transform.localPosition = Vector3.down * 5.68f;
				l.scroll.transform.localPosition = Vector3.down * 9f; l.scroll.SendMessageTarget = l.gameObject; l.scroll.SendMessageOnScrollMethodName = "OnScroll";
				break;
			case EditLevelConditions e: // EditSceneHandler.cs:454 reads fixedBubble.Length; Unity's serializer holds an empty array, never null
				e.fixedBubble = new BubbleColor[0];
				e.packageName = "Episode1"; e.levelIndex = 1; // EditSceneHandler.cs:53 loads the scene's level, which installs the file system (:92)
				break;
			case LuckySpinPopupHandler p: // LuckySpinPopupHandler.cs:280, 578, 619: the close button's collider
				p.closeBtn.AddComponent<BoxCollider>();
				break;
			case StorePopupHandler s: // StorePopupHandler.cs:103, 169: the coin rows are the StoreItems, each with its product id and a button
				foreach (var i in s.storeItems) Object.DestroyImmediate(i.gameObject);
				s.storeItems = new[] { Pack(s.coin15, "coin15"), Pack(s.coin90, "coin90"), Pack(s.coin200, "coin200") };
				break;
		}
	}

	static StoreItem Pack(GameObject row, string iap)
	{
		var item = row.AddComponent<StoreItem>();
		SceneBuilder.Fill(item, new System.Collections.Generic.HashSet<System.Type>());
		item.iap = iap;
		new GameObject("button").AddComponent<tk2dUIItem>().transform.SetParent(row.transform, false);
		return item;
	}
}
