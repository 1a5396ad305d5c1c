using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board: the bubbles by cell, laid out by Coordinate in the grid's local space. Row 0 (the
/// ceiling) and the clouds hold the bubbles joined to them; the rest drop.
/// </summary>
public class BubbleGrid : MonoBehaviour
{
	Dictionary<Point, BubbleHandler> bubbles = new Dictionary<Point, BubbleHandler>();
	List<BubbleHandler> clouds = new List<BubbleHandler>();
	List<BubbleHandler> ghosts = new List<BubbleHandler>();

	/// <summary>
	/// Gives every bubble of the last board back to the pool.
	/// </summary>
	public void Init()
	{
		foreach (BubbleHandler bubble in bubbles.Values)
		{
			BMPool.Abandon(bubble.gameObject);
		}
		bubbles.Clear();
		clouds.Clear();
		ghosts.Clear();
	}

	/// <summary>
	/// Places a copy of a level bubble, so the level keeps its data for a replay. Colour 99 takes a
	/// random colour of the level; a random duo (t 11) becomes a normal bubble of two colours,
	/// larger digit first.
	/// </summary>
	public void Create(Data.Bubble bubble, int[] colors, bool isAppear)
	{
		Data.Bubble info = new Data.Bubble();
		info.x = bubble.x;
		info.y = bubble.y;
		info.c = bubble.c;
		info.t = bubble.t;

		if (info.t == (int)BubbleType.Duo)
		{
			List<int> colorList = new List<int>(colors);
			int c1 = colorList[Random.Range(0, colorList.Count)];
			if (colorList.Count > 1) { colorList.Remove(c1); }
			int c2 = colorList[Random.Range(0, colorList.Count)];
			info.c = c1 == c2 ? c1 : Mathf.Max(c1, c2) * 10 + Mathf.Min(c1, c2);
			info.t = (int)BubbleType.Normal;
		}
		else if (info.c == 99)
		{
			info.c = colors[Random.Range(0, colors.Length)];
		}

		BubbleHandler handler = BMPool.GetItem<BubbleHandler>("Bubble", transform);
		handler.name = "bubble";
		handler.transform.localPosition = Coordinate.PuzzleToWorld(info.x, info.y);
		handler.transform.localScale = Vector3.one * Coordinate.sizeX;
		handler.SetData(info, BubbleState.Stay);
		bubbles[new Point(info.x, info.y)] = handler;

		if (info.t == (int)BubbleType.Cloud) { clouds.Add(handler); }
		if (info.t == (int)BubbleType.GhostRed || info.t == (int)BubbleType.GhostBlue) { ghosts.Add(handler); }
		if (isAppear) { StartCoroutine(handler.CoAppearBubble(null)); }
	}

	public BubbleHandler Get(Point p)
	{
		BubbleHandler bubble;
		bubbles.TryGetValue(p, out bubble);
		return bubble;
	}

	public BubbleHandler Get(int x, int y)
	{
		return Get(new Point(x, y));
	}

	/// <summary>
	/// Parks a bubble in a cell, snapped to its centre. A see-through ghost in that cell gives way
	/// and goes back to the pool.
	/// </summary>
	public void Set(Point p, BubbleHandler b)
	{
		BubbleHandler old = Get(p);
		if (old != null && old != b)
		{
			BMPool.Abandon(old.gameObject);
		}

		bubbles[p] = b;
		b.bubbleInfo.x = p.x;
		b.bubbleInfo.y = p.y;
		b.transform.parent = transform;
		b.transform.localPosition = Coordinate.PuzzleToWorld(p);
		b.transform.localScale = Vector3.one * Coordinate.sizeX;
	}

	/// <summary>
	/// Takes the bubble out of the cell; the caller gives it back to the pool after its animation.
	/// </summary>
	public void Destroy(Point p)
	{
		bubbles.Remove(p);
	}

	public List<BubbleHandler> GetNeighborBubbles(BubbleHandler b)
	{
		List<BubbleHandler> neighbors = new List<BubbleHandler>();
		List<Point> points = Coordinate.GetNeighborPoints(new Point(b.bubbleInfo.x, b.bubbleInfo.y));
		for (int i = 0; i < points.Count; i++)
		{
			BubbleHandler neighbor = Get(points[i]);
			if (neighbor != null)
			{
				neighbors.Add(neighbor);
			}
		}
		return neighbors;
	}

	/// <summary>
	/// The bubbles no longer joined to row 0 or to a cloud, to drop. y is the row the shot parked
	/// in; the whole board is searched, as a cut can free bubbles above it too.
	/// </summary>
	public List<BubbleHandler> GetUnLinkBubble(int y)
	{
		List<BubbleHandler> linked = new List<BubbleHandler>();
		foreach (BubbleHandler bubble in bubbles.Values)
		{
			if (bubble.bubbleInfo.y == 0 || bubble.bubbleInfo.t == (int)BubbleType.Cloud)
			{
				linked.Add(bubble);
			}
		}

		for (int i = 0; i < linked.Count; i++)
		{
			List<BubbleHandler> neighbors = GetNeighborBubbles(linked[i]);
			for (int j = 0; j < neighbors.Count; j++)
			{
				if (!linked.Contains(neighbors[j]))
				{
					linked.Add(neighbors[j]);
				}
			}
		}

		List<BubbleHandler> unlinked = new List<BubbleHandler>();
		foreach (BubbleHandler bubble in bubbles.Values)
		{
			if (!linked.Contains(bubble))
			{
				unlinked.Add(bubble);
			}
		}
		return unlinked;
	}

	public List<BubbleHandler> GetAllDropBubbles()
	{
		return GetRemainBubbles();
	}

	public List<BubbleHandler> GetRemainBubbles()
	{
		return new List<BubbleHandler>(bubbles.Values);
	}

	public int GetRemainCount()
	{
		return bubbles.Count;
	}

	/// <summary>
	/// The bubbles left that have a colour; the level is clear at 0.
	/// </summary>
	public int GetRemainColorBubbleCount()
	{
		int count = 0;
		foreach (BubbleHandler bubble in bubbles.Values)
		{
			if (Coordinate.PC.IsColorType(bubble.bubbleInfo.t))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// One entry per colour of each colour bubble in the lowest lineCount rows (both colours of a
	/// two-colour bubble), so a random pick follows the colours' share.
	/// </summary>
	public List<int> GetRemainColor(int lineCount)
	{
		List<int> colors = new List<int>();
		int highY = GetHighY();
		foreach (BubbleHandler bubble in bubbles.Values)
		{
			Data.Bubble info = bubble.bubbleInfo;
			if (info.y <= highY - lineCount || !Coordinate.PC.IsColorType(info.t) || info.c >= 99)
			{
				continue;
			}
			if (info.c > 9)
			{
				colors.Add(info.c / 10);
			}
			colors.Add(info.c % 10);
		}
		return colors;
	}

	/// <summary>
	/// The lowest row that holds a bubble.
	/// </summary>
	public int GetHighY()
	{
		int highY = 0;
		foreach (Point p in bubbles.Keys)
		{
			if (p.y > highY)
			{
				highY = p.y;
			}
		}
		return highY;
	}

	public List<BubbleHandler> GetBubbles(int type)
	{
		List<BubbleHandler> found = new List<BubbleHandler>();
		foreach (BubbleHandler bubble in bubbles.Values)
		{
			if (bubble.bubbleInfo.t == type)
			{
				found.Add(bubble);
			}
		}
		return found;
	}

	/// <summary>
	/// The clouds marked to pop this turn (state Cloud).
	/// </summary>
	public List<BubbleHandler> GetCloudBubbles()
	{
		return clouds.FindAll(cloud => cloud.state == BubbleState.Cloud);
	}

	/// <summary>
	/// The clouds that hold no bubble any more (no neighbour but clouds).
	/// </summary>
	public List<BubbleHandler> GetUnLinkCloud()
	{
		return clouds.FindAll(cloud => GetNeighborBubbles(cloud).FindIndex(b => b.bubbleInfo.t != (int)BubbleType.Cloud) < 0);
	}

	public void RemoveCloud(BubbleHandler b)
	{
		clouds.Remove(b);
	}

	public List<BubbleHandler> GetGhostBubbles()
	{
		return new List<BubbleHandler>(ghosts);
	}

	/// <summary>
	/// Keeps only the ghosts still in their cells (not popped, dropped or given way).
	/// </summary>
	public void SetRemainGhost()
	{
		ghosts.RemoveAll(ghost => Get(ghost.bubbleInfo.x, ghost.bubbleInfo.y) != ghost);
	}

	/// <summary>
	/// The switch black holes, which turn on or off every move.
	/// </summary>
	public List<BubbleHandler> GetChangeSpikeBubbles()
	{
		List<BubbleHandler> spikes = GetBubbles((int)BubbleType.SpikeEnable);
		spikes.AddRange(GetBubbles((int)BubbleType.SpikeDisable));
		return spikes;
	}

	/// <summary>
	/// Shines the ice bubbles on screen: the Coordinate.height rows up from the lowest row highY.
	/// </summary>
	public void SetIceShine(int highY)
	{
		foreach (BubbleHandler bubble in bubbles.Values)
		{
			if (bubble.bubbleInfo.t == (int)BubbleType.Ice && bubble.bubbleInfo.y > highY - Coordinate.height)
			{
				bubble.SetIceShine();
			}
		}
	}

	/// <summary>
	/// Whether a shot moving from start to end (world points) comes within 0.8 of a cell of a
	/// bubble's centre. A see-through ghost lets the shot pass.
	/// </summary>
	public bool IsCollidingBubble(Vector3 start, Vector3 end)
	{
		float radius = Coordinate.sizeX * 0.8f;
		foreach (KeyValuePair<Point, BubbleHandler> cell in bubbles)
		{
			if (cell.Value.bubbleInfo.t == (int)BubbleType.Ghost)
			{
				continue;
			}
			Vector3 center = transform.TransformPoint(Coordinate.PuzzleToWorld(cell.Key));
			if (Coordinate.GetDistancePointToLine(center, start, end) < radius || ((Vector2)center - (Vector2)end).magnitude < radius)
			{
				return true;
			}
		}
		return false;
	}
}
