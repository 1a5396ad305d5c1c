// Stand-in for HOTween 1.x plugins: plain values, PlugVector3Path (paths) and PlugQuaternion (euler rotation).
using System;
using UnityEngine;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		internal EaseType? easeType; // overrides the tween's ease when set
		internal abstract void Start(object startValue);
		internal abstract object At(float t); // value at eased fraction t
	}

	// a plain end value: float, Vector3, Color or Quaternion (turned the short way round)
	internal class PlugValue : ABSTweenPlugin
	{
		object from, to;
		internal PlugValue(object endValue) { to = endValue; }

		internal override void Start(object startValue)
		{
			from = startValue;
			if (from is float) to = Convert.ToSingle(to);
			if (from is Quaternion q) from = q.eulerAngles;
		}

		internal override object At(float t)
		{
			switch (from)
			{
				case float f: return f + ((float)to - f) * t;
				case Vector3 v when to is Quaternion q:
					Vector3 e = q.eulerAngles;
					return Quaternion.Euler(v + new Vector3(Mathf.DeltaAngle(v.x, e.x), Mathf.DeltaAngle(v.y, e.y), Mathf.DeltaAngle(v.z, e.z)) * t);
				case Vector3 v: return Vector3.Lerp(v, (Vector3)to, t);
				case Color c: return Color.Lerp(c, (Color)to, t);
				default: throw new NotSupportedException("HOTween stand-in cannot tween " + from?.GetType().Name);
			}
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	// moves through the points (the first is the start) at even speed, straight or on a Catmull-Rom curve
	public class PlugVector3Path : ABSTweenPlugin
	{
		readonly Vector3[] p;
		readonly float[] at; // length of the path up to each point
		readonly bool curved;

		public PlugVector3Path(Vector3[] p_path, PathType p_type = PathType.Curved)
		{
			p = (Vector3[])p_path.Clone();
			curved = p_type != PathType.Linear;
			at = new float[p.Length];
			for (int i = 1; i < p.Length; i++) at[i] = at[i - 1] + Vector3.Distance(p[i - 1], p[i]);
		}

		internal override void Start(object startValue) { }

		internal override object At(float t)
		{
			int n = p.Length - 1;
			if (n < 1 || at[n] <= 0) return p[n];
			float d = t * at[n];
			int i = 0;
			while (i < n - 1 && at[i + 1] < d) i++;
			float u = at[i + 1] > at[i] ? (d - at[i]) / (at[i + 1] - at[i]) : 1;
			if (!curved) return Vector3.Lerp(p[i], p[i + 1], u);
			Vector3 a = p[Math.Max(i - 1, 0)], b = p[i], c = p[i + 1], e = p[Math.Min(i + 2, n)];
			return (b * 2 + (c - a) * u + (a * 2 - b * 5 + c * 4 - e) * (u * u) + (b * 3 - a - c * 3 + e) * (u * u * u)) * 0.5f;
		}
	}

	// turns the euler angles to p_endVal (or by it when relative); Beyond360 keeps whole turns
	public class PlugQuaternion : ABSTweenPlugin
	{
		readonly Vector3 end;
		readonly bool relative;
		bool beyond360;
		Vector3 from, to;

		public PlugQuaternion(Vector3 p_endVal, EaseType p_easeType, bool p_isRelative)
		{
			end = p_endVal; easeType = p_easeType; relative = p_isRelative;
		}

		public PlugQuaternion Beyond360() { beyond360 = true; return this; }

		internal override void Start(object startValue)
		{
			from = ((Quaternion)startValue).eulerAngles;
			to = relative ? from + end : end;
			if (!beyond360) to = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
		}

		internal override object At(float t) => Quaternion.Euler(Vector3.Lerp(from, to, t));
	}
}
