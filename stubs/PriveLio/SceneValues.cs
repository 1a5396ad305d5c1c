// Stand-in for the values that only Unity's scene and prefab files hold: the short table of DESIGN.md,
// an entry a line, each naming the code line that needs it.
using UnityEngine;

public static class SceneValues
{
	public static void Apply(Component c)
	{
		switch (c)
		{
			case PuzzleCtrl p: // PuzzleCtrl.cs:162 curtain off; 1097 the touch area; 3058 the aim dots' sprites; 2289 the board at the top, the shooters 14.1 rows below it
				p.playCurtain.SetActive(false);
				p.transform.localPosition = new Vector3(0, 4.2f, 0);
				p.viewCamera.transform.localPosition = new Vector3(0, -4.2f, -10f);
				var area = new GameObject("touchArea") { tag = "_PlayTouchArea" };
				area.transform.SetParent(p.transform, false);
				area.transform.localPosition = new Vector3(0, -4.2f, 0);
				area.AddComponent<BoxCollider>().size = new Vector3(Screen.width / 100f, Screen.height / 100f, 1);
				for (int i = 0; i < 7; i++) p.directions.Add(new GameObject("directions[" + p.directions.Count + "]"));
				p.directions.ForEach(d => { d.transform.SetParent(p.transform, false); d.AddComponent<tk2dSprite>(); d.SetActive(false); });
				p.currentPosition.transform.localPosition = new Vector3(0, -6.5f, 0);
				p.nextPosition.transform.localPosition = new Vector3(-1.2f, -6.8f, 0);
				p.thirdPosition.transform.localPosition = new Vector3(-1.8f, -6.9f, 0);
				p.fourthPosition.transform.localPosition = new Vector3(-2.4f, -7f, 0);
				p.dropPosition.transform.localPosition = new Vector3(0, -9f, 0);
				break;
			case LevelSceneHandler l: // LevelSceneHandler.cs:170, 280, 288: the scroll area spans the screen, its origin 9 below the middle (the jump's -9f), and calls OnScroll
				l.scrollTop.transform.localPosition = new Vector3(0, 5.68f, 0);
				l.scrollBottom.transform.localPosition = new Vector3(0, -5.68f, 0);
				l.scroll.transform.localPosition = new Vector3(0, -9f, 0);
				l.scroll.SendMessageTarget = l.gameObject;
				l.scroll.SendMessageOnScrollMethodName = "OnScroll";
				break;
			case LuckySpinPopupHandler p: // LuckySpinPopupHandler.cs:280, 578, 619: the close button's collider
				p.closeBtn.AddComponent<BoxCollider>();
				break;
			case StorePopupHandler s: // StorePopupHandler.cs:101, 169: the coin rows are the StoreItems, each with its product id and a button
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
