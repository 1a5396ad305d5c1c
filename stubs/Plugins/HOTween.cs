// Stand-in for HOTween 1.x (Holoville.HOTween): the static facade, enums and parameter builders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween
{
	/// <summary>
	/// This stub has only seven ease types, while HOTween's EaseType also has the In, Out and InOut
	/// forms of Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back and Bounce.
	/// </summary>
	public enum EaseType { Linear, EaseInSine, EaseOutQuad, EaseInOutQuad, EaseOutExpo, EaseOutBack, EaseOutElastic }
	/// <summary>
	/// HOTween also has an Incremental loop type, which this stub lacks.
	/// </summary>
	public enum LoopType { Restart, Yoyo }
	public enum PathType { Linear, Curved }

	public interface IHOTweenComponent { }

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();

		static HOTween()
		{
			// Tweens advance only on Engine.OnFrame, by the scaled Time.deltaTime, while HOTween
			// also offers other update types, such as a time-scale-independent one.
			Engine.OnFrame += Step;
			Engine.OnReset += tweens.Clear;
		}

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			var t = new Tweener(p_target, p_duration, p_parms);
			t.Play();
			return t;
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal) =>
			To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));

		// by target, tweens (or sequences holding a tween) of that target, or the tween/sequence itself
		public static int Kill(object p_target) => Each(c => c.Has(p_target), c => c.Kill());
		public static int Kill(string p_id) => Each(c => c.id == p_id, c => c.Kill());
		public static int Complete(object p_target) => Each(c => c.Has(p_target), c => c.Complete());
		public static int Complete(string p_id) => Each(c => c.id == p_id, c => c.Complete());

		static int Each(Func<ABSTweenComponent, bool> match, Action<ABSTweenComponent> act)
		{
			var found = tweens.Where(c => !c.destroyed && c.parent == null && match(c)).ToList();
			found.ForEach(act);
			return found.Count;
		}

		internal static void Add(ABSTweenComponent c)
		{
			if (!tweens.Contains(c)) tweens.Add(c);
		}

		static void Step()
		{
			tweens.RemoveAll(c => c.destroyed || c.parent != null);
			foreach (var c in tweens.ToArray())
				if (c.playing && !c.destroyed && c.parent == null) c.SetTime(c.elapsed + Time.deltaTime);
		}

		internal static float Ease(EaseType e, float t, float duration, float amplitude, float period)
		{
			if (t <= 0) return 0;
			if (t >= 1) return 1;
			switch (e)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
				case EaseType.EaseOutQuad: return t * (2 - t);
				case EaseType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				case EaseType.EaseOutExpo: return 1 - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseOutBack:
					float s = amplitude > 0 ? amplitude : 1.70158f, u = t - 1;
					return u * u * ((s + 1) * u + s) + 1;
				default: // EaseOutElastic, period in seconds as in HOTween
					float p = period > 0 && duration > 0 ? period / duration : 0.3f, a = amplitude, off;
					if (a < 1) { a = 1; off = p / 4; }
					else off = p / (2 * (float)Math.PI) * (float)Math.Asin(1 / a);
					return a * (float)(Math.Pow(2, -10 * t) * Math.Sin((t - off) * 2 * Math.PI / p)) + 1;
			}
		}
	}

	// Id, Loops and OnComplete shared by TweenParms and SequenceParms
	public abstract class ABSTweenComponentParms<T> where T : ABSTweenComponentParms<T>
	{
		internal string id;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onComplete;

		public T Id(string p_id) { id = p_id; return (T)this; }
		public T Loops(int p_loops, LoopType p_loopType = LoopType.Restart) { loops = p_loops; loopType = p_loopType; return (T)this; }
		public T OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return (T)this; }

		internal void ApplyTo(ABSTweenComponent c)
		{
			c.id = id;
			c.loops = loops == 0 ? 1 : loops;
			c.loopType = loopType;
			c.onComplete = onComplete;
		}
	}

	public class TweenParms : ABSTweenComponentParms<TweenParms>
	{
		internal readonly List<KeyValuePair<string, ABSTweenPlugin>> props = new List<KeyValuePair<string, ABSTweenPlugin>>();
		internal EaseType ease = EaseType.EaseOutExpo; // HOTween's default ease
		internal float amplitude, period;

		public TweenParms Prop(string p_propName, object p_endValOrPlugin) =>
			Prop(p_propName, p_endValOrPlugin as ABSTweenPlugin ?? new PlugValue(p_endValOrPlugin));
		public TweenParms Prop(string p_propName, ABSTweenPlugin p_plugin)
		{
			props.Add(new KeyValuePair<string, ABSTweenPlugin>(p_propName, p_plugin));
			return this;
		}
		public TweenParms Ease(EaseType p_easeType) => Ease(p_easeType, 0, 0);
		public TweenParms Ease(EaseType p_easeType, float p_amplitude, float p_period)
		{
			ease = p_easeType; amplitude = p_amplitude; period = p_period;
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms<SequenceParms> { }
}
