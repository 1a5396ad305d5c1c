// Stand-in for HOTween 1.x tweens: Tweener (one target's members) and Sequence (tweens on a timeline).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// Here the only public controls are Play, Kill, Complete and WaitForCompletion, while
	/// HOTween's tweens and sequences also offer Pause, Restart, Rewind, Reverse and GoTo, among
	/// others.
	/// </summary>
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal string id;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onComplete;
		internal float duration, elapsed, at = -1; // one loop's length, time played, time last set (-1: never)
		internal bool playing, completed;
		internal Sequence parent;

		public bool destroyed { get; private set; }

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

		public void Play()
		{
			playing = true;
			if (parent == null) HOTween.Add(this);
		}

		public void Kill() => destroyed = true;

		// jump to the end and run OnComplete; an endless loop has no end
		public void Complete()
		{
			if (!destroyed && loops >= 0) SetTime(FullDuration);
		}

		public IEnumerator WaitForCompletion()
		{
			while (!destroyed && !completed) yield return null;
		}

		internal abstract bool Has(object target);
		internal abstract void Goto(float pos);

		// set the time played (all loops); a finished top-level tween is killed, then OnComplete runs
		internal void SetTime(float t)
		{
			float full = FullDuration;
			at = elapsed = Math.Min(t, full);
			bool end = elapsed >= full;
			int loop = end ? loops - 1 : duration > 0 ? (int)(elapsed / duration) : 0;
			float pos = end ? duration : elapsed - loop * duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = duration - pos;
			Goto(pos);
			if (destroyed) return;
			if (!end) { completed = false; return; }
			if (completed) return;
			completed = true;
			// Every finished top-level tween or sequence is killed here, while HOTween lets
			// AutoKill(false) keep a finished one alive for replay.
			if (parent == null) destroyed = true;
			onComplete?.Invoke();
		}
	}

	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly List<KeyValuePair<MemberInfo, ABSTweenPlugin>> props = new List<KeyValuePair<MemberInfo, ABSTweenPlugin>>();
		readonly EaseType ease;
		readonly float amplitude, period;
		bool started;

		internal Tweener(object p_target, float p_duration, TweenParms p)
		{
			target = p_target;
			duration = p_duration;
			p.ApplyTo(this);
			ease = p.ease; amplitude = p.amplitude; period = p.period;
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			foreach (var kv in p.props)
			{
				MemberInfo m = (MemberInfo)p_target.GetType().GetProperty(kv.Key, flags) ?? p_target.GetType().GetField(kv.Key, flags);
				if (m == null) throw new MissingMemberException(p_target.GetType().Name, kv.Key);
				props.Add(new KeyValuePair<MemberInfo, ABSTweenPlugin>(m, kv.Value));
			}
		}

		internal override bool Has(object t) => ReferenceEquals(t, this) || ReferenceEquals(t, target);

		internal override void Goto(float pos)
		{
			if (target is UnityEngine.Object o && o == null) { Kill(); return; } // target destroyed
			float t = duration > 0 ? pos / duration : 1;
			foreach (var kv in props)
			{
				if (!started) kv.Value.Start(Get(kv.Key));
				Set(kv.Key, kv.Value.At(HOTween.Ease(kv.Value.easeType ?? ease, t, duration, amplitude, period)));
			}
			started = true;
		}

		object Get(MemberInfo m) => m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target);

		void Set(MemberInfo m, object v)
		{
			if (m is PropertyInfo p) p.SetValue(target, v);
			else ((FieldInfo)m).SetValue(target, v);
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>(); // by start time
		readonly List<KeyValuePair<float, TweenDelegate.TweenCallback>> callbacks = new List<KeyValuePair<float, TweenDelegate.TweenCallback>>();
		float last = -1;

		public Sequence() : this(new SequenceParms()) { }

		public Sequence(SequenceParms p_parms)
		{
			p_parms.ApplyTo(this);
			HOTween.Add(this); // paused until Play
		}

		public float Insert(float p_time, IHOTweenComponent p_twMember)
		{
			var c = (ABSTweenComponent)p_twMember;
			c.parent = this;
			int i = items.FindIndex(kv => kv.Key > p_time);
			items.Insert(i < 0 ? items.Count : i, new KeyValuePair<float, ABSTweenComponent>(p_time, c));
			duration = Math.Max(duration, p_time + c.FullDuration);
			return duration;
		}

		public float Append(IHOTweenComponent p_twMember) => Insert(duration, p_twMember);

		public float AppendInterval(float p_duration) => duration += p_duration;

		public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
		{
			callbacks.Add(new KeyValuePair<float, TweenDelegate.TweenCallback>(p_time, p_callback));
			duration = Math.Max(duration, p_time);
		}

		internal override bool Has(object t) => ReferenceEquals(t, this) || items.Any(kv => kv.Value.Has(t));

		internal override void Goto(float pos)
		{
			// members not reached yet go back to their start (latest first), then the reached ones play in order
			for (int i = items.Count - 1; i >= 0; i--)
			{
				var c = items[i].Value;
				if (pos < items[i].Key && c.at > 0 && !c.destroyed) c.SetTime(0);
			}
			foreach (var kv in items)
			{
				float t = Math.Min(pos - kv.Key, kv.Value.FullDuration);
				if (t >= 0 && t != kv.Value.at && !kv.Value.destroyed) kv.Value.SetTime(t);
			}
			foreach (var kv in callbacks)
				if (last < kv.Key && kv.Key <= pos) kv.Value();
			last = pos;
		}
	}
}
