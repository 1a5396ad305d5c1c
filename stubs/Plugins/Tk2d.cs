// Stand-in for the 2D Toolkit (tk2d) components: plain holders of their values; nothing is drawn.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public string spriteName = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimator : MonoBehaviour { }

public class tk2dCamera : MonoBehaviour
{
	// the screen in world units
	public Rect ScreenExtents
	{
		get
		{
			Camera c = Camera.main;
			if (c == null) return new Rect(-Screen.width / 200f, -Screen.height / 200f, Screen.width / 100f, Screen.height / 100f);
			Vector3 lo = c.ScreenToWorldPoint(Vector3.zero), hi = c.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			return new Rect(lo.x, lo.y, hi.x - lo.x, hi.y - lo.y);
		}
	}
}

public class tk2dProgress : MonoBehaviour
{
	public float Percent;
}

// a button; the player raises its events
public class tk2dUIItem : MonoBehaviour
{
	public Action OnDown, OnUp, OnRelease;
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float ContentLength, VisibleAreaLength;
	[NonSerialized] public GameObject SendMessageTarget; // set by the scene (SceneValues)
	[NonSerialized] public string SendMessageOnScrollMethodName = "";
	float value;

	// 0..1 of the scrollable range: the content (laid out upwards) moves down by as much, and the target hears of it
	public float Value
	{
		get { return value; }
		set
		{
			this.value = Mathf.Clamp01(value);
			contentContainer.transform.localPosition = new Vector3(0, -this.value * (ContentLength - VisibleAreaLength), 0);
			if (SendMessageTarget != null)
				foreach (var b in SendMessageTarget.GetComponents<MonoBehaviour>()) Engine.Message(b, SendMessageOnScrollMethodName);
		}
	}
}
