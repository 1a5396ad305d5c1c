/*
 * Converts between three forms of a width × height hex-style grid: a flat index, an (x, y) cell
 * and a world position. Odd rows are shifted right by half a cell. The neighbour lookups use the
 * same odd-row offset, so they must stay in step with PuzzleToWorld and WorldToPuzzle. Two 2D
 * helpers give a point's distance to a segment and the crossing point of two segments.
 */
using System.Collections.Generic;
using UnityEngine;
public class Coordinate
{
	public static int width = 11;
	public static int height = 16;
	public static float sizeX = 1.0f;
	public static float sizeY = 0.866f;

	public static PuzzleCtrl PC;


	public static Point IndexToPuzzle(int index)
	{
		Point p;
		// Row-major, so index 25 with width 11 gives x = 3 and y = 2.
		p.x = index % width;
		p.y = index / width;
		return p;
	}

	public static int PuzzleToIndex(int x, int y)
	{
		return x + (y * width);
	}

	public static int PuzzleToIndex(Point point)
	{
		return PuzzleToIndex(point.x, point.y);
	}

    public static Point WorldToPuzzle(Vector3 position)
    {
        Point point = new Point();
        // Rows grow downward, so world y is negated before dividing by the row spacing.
        point.y = -(int)Mathf.Round((position.y) / sizeY);

        if (point.y % 2 == 0)
        {
            point.x = (int)Mathf.Round(((position.x) / sizeX) + width / 2.0f - 0.5f);
        }
        else 
        {
            // Takes off the odd-row half-cell shift before rounding, the reverse of PuzzleToWorld.
            point.x = (int)Mathf.Round((position.x - sizeX/2.0f) / sizeX + width / 2.0f - 0.5f);
        }
        return point;
    }

    public static Vector3 PuzzleToWorld(Point point)
    {
        return PuzzleToWorld(point.x, point.y);
    }

    public static Vector3 PuzzleToWorld(int x, int y)
    {
        Vector3 pos = Vector3.zero;
        pos.y = -(y * sizeY);

        if (y % 2 == 0)
        {
            // Centres each row on x = 0. With width 11, x = 0 maps to -5 and x = 10 maps to 5, and
            // odd rows add 0.5.
            pos.x = (x - width/2.0f + 0.5f) * sizeX;
        }
        else
        {
            pos.x = (x - width/2.0f + 0.5f) * sizeX + sizeX/2.0f;
        }

        pos.z = 0;
        return pos;
    }

    public static List<Point> GetNeighborPoints(Point point)
    {
        List<Point> p = new List<Point>();

        p.Add(new Point(point.x - 1, point.y));
        p.Add(new Point(point.x + 1, point.y));

        // Even rows sit half a cell left of odd rows, so their upper and lower neighbours are at
        // x-1 and x, while odd rows use x and x+1. There is no bounds check, so points off the
        // grid can be returned.
        if (point.y % 2 == 0)
        {
            p.Add(new Point(point.x - 1, point.y + 1));
            p.Add(new Point(point.x, point.y + 1));
            p.Add(new Point(point.x - 1, point.y - 1));
            p.Add(new Point(point.x, point.y - 1));   
        }
        else
        {
            p.Add(new Point(point.x, point.y + 1));
            p.Add(new Point(point.x + 1, point.y + 1));
            p.Add(new Point(point.x, point.y - 1));
            p.Add(new Point(point.x + 1, point.y - 1));
            
        }
         
        return p;
    }

    /// <summary>
    /// Count sets the number of rings: count = 1 gives the 6 direct neighbours, and count = 2 adds
    /// every unseen neighbour of those. From the second pass on the centre point itself is added,
    /// as it neighbours its own neighbours.
    /// </summary>
    public static List<Point> GetNeighbor2Points(Point point, int count = 1)
    {
        List<Point> p = GetNeighborPoints(point);
        for (int i = 1; i < count; i++)
        {
            // The count is read before appending, so one pass expands only the points present at
            // its start. Each later pass walks the whole list again from index 0.
            int c = p.Count;
            for (int pc = 0; pc < c; pc++)
            {
                List<Point> pp = GetNeighborPoints(p[pc]);
                for (int j = 0; j < pp.Count; j++)
                {
                    if (p.FindIndex(item =>
                        {
                            return item == pp[j];
                        }) < 0)
                    {
                        p.Add(pp[j]);
                    }
                }
            }
        }

        return p;
    }

    public static float GetDistancePointToLine(Vector2 vPoint, Vector2 vStart, Vector2 vEnd)
	{
		float lineLength = (vEnd - vStart).magnitude;
		// u places the perpendicular foot along the segment, 0 at vStart and 1 at vEnd. A
		// zero-length segment divides by zero.
		float u = ((vPoint.x - vStart.x) * (vEnd.x - vStart.x) + (vPoint.y - vStart.y) * (vEnd.y - vStart.y)) / (lineLength * lineLength);

        if (u < 0.0f || u > 1.0f)
        {
            // 999 stands for "far away" when the foot falls outside the segment.
            return 999f;
        }

        Vector2 vIntersection;
        vIntersection.x = vStart.x + u * (vEnd.x - vStart.x);
        vIntersection.y = vStart.y + u * (vEnd.y - vStart.y);

        return (vIntersection - vPoint).magnitude;
	}

    public static Vector3 GetIntersectPoint(Vector2 AP1, Vector2 AP2, Vector2 BP1, Vector2 BP2)
    {
        float t;
        float s;

        // A zero denominator means parallel or collinear segments. Vector3.zero is the
        // no-intersection result throughout this method.
        float denominator = (BP2.y - BP1.y) * (AP2.x - AP1.x) - (BP2.x - BP1.x) * (AP2.y - AP1.y);

        if (denominator == 0) 
        {
            return Vector3.zero;
        }

        float Ua = (BP2.x - BP1.x) * (AP1.y - BP1.y) - (BP2.y - BP1.y) * (AP1.x - BP1.x);
        float Ub = (AP2.x - AP1.x) * (AP1.y - BP1.y) - (AP2.y - AP1.y) * (AP1.x - BP1.x);

        t = Ua / denominator;
        s = Ub / denominator;

        // t and s are fractions along A and B. Outside 0 to 1 the lines cross beyond the end of
        // one segment.
        if (t < 0 || t > 1 || s < 0 || s > 1)
        {
            return Vector3.zero;
        }

        if (Ua == 0 && Ub == 0)
        {
            return Vector3.zero;
        }

        return new Vector3(AP1.x + t * (AP2.x - AP1.x),
                       AP1.y + t * (AP2.y - AP1.y),
                       0.0f);
    }
}
