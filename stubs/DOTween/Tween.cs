// Stand-in for DOTween (DG.Tweening): tweens, sequences and their host, run on the engine's clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// DOTween's Ease has many more curves than the three kept here.
	/// </summary>
	public enum Ease { Linear, OutQuad, OutExpo }

	public class Tween
	{
		internal UnityEngine.Object target;
		internal Func<Action<float>> setup;
		internal Action<float> apply;
		internal TweenCallback onComplete;
		internal float duration, at; // at: start within its sequence, -1 outside one
		internal double delay, time; // counted as the engine's clock counts, ending within its 1e-6 s slack
		internal int loops = 1, loop;
		internal Ease ease = Ease.OutQuad;
		internal bool autoKill = true, started, done, killed;

		public Tween SetEase(Ease ease) { this.ease = ease; return this; }
		public Tween SetDelay(float delay) { this.delay = delay; return this; }
		public Tween SetLoops(int loops) { this.loops = loops; return this; }
		public Tween SetAutoKill(bool autoKill) { this.autoKill = autoKill; return this; }
		public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
		public bool IsActive() => !killed;

		/// <summary>
		/// This stub takes no complete flag; DOTween's Kill(bool complete = false) can first send
		/// the tween to its end.
		/// </summary>
		public void Kill()
		{
			killed = true;
			if (this is Sequence s) foreach (Tween t in s.items) t.Kill();
		}

		internal void Update(double dt)
		{
			if (delay > 0) { delay -= dt; if (delay > 1e-6) return; dt = -delay; delay = 0; }
			Goto(time + dt);
		}

		internal void Goto(double t)
		{
			if (killed || done) return;
			if ((object)target != null && target == null) { Kill(); return; }
			if (!started) { started = true; apply = setup?.Invoke(); }
			time = t;
			while (time >= duration - 1e-6)
			{
				Apply(duration);
				if (killed) return;
				if (++loop != loops && duration > 0) { time -= duration; Restart(); continue; }
				done = true;
				if (autoKill && at < 0) killed = true;
				onComplete?.Invoke();
				return;
			}
			Apply((float)time);
		}

		internal virtual void Apply(float t)
		{
			float x = t >= duration ? 1 : t / duration;
			apply?.Invoke(x >= 1 || ease == Ease.Linear ? x : ease == Ease.OutExpo ? 1 - (float)Math.Pow(2, -10 * x) : x * (2 - x));
		}

		internal virtual void Restart() { }
	}

	public class Sequence : Tween
	{
		internal List<Tween> items = new List<Tween>();

		public Sequence Append(Tween t) => Insert(duration, t);
		public Sequence AppendInterval(float interval) { duration += interval; return this; }

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.Host.tweens.Remove(t);
			t.at = atPosition;
			items.Add(t);
			duration = Math.Max(duration, atPosition + t.duration);
			return this;
		}

		/// <summary>
		/// A sequence's own ease is never applied here, so its items see linear time, whereas
		/// DOTween eases the whole sequence timeline when SetEase is called on it.
		/// </summary>
		internal override void Apply(float t)
		{
			foreach (Tween i in items) if (t >= i.at) i.Goto(t >= duration ? float.MaxValue : t - i.at);
		}

		internal override void Restart()
		{
			foreach (Tween i in items) { i.time = 0; i.loop = 0; i.done = false; }
		}
	}

	public static class DOTween
	{
		static TweenHost host;

		internal static TweenHost Host
		{
			get
			{
				if (host == null)
				{
					var go = new GameObject("[DOTween]");
					UnityEngine.Object.DontDestroyOnLoad(go);
					host = go.AddComponent<TweenHost>();
				}
				return host;
			}
		}

		internal static T Add<T>(T t) where T : Tween
		{
			t.at = -1;
			Host.tweens.Add(t);
			return t;
		}

		internal static Tween To(UnityEngine.Object target, float duration, Func<Action<float>> setup) =>
			Add(new Tween { target = target, duration = duration, setup = setup });

		public static Sequence Sequence() => Add(new Sequence());

		public static void KillAll()
		{
			if (host != null) foreach (Tween t in host.tweens) t.Kill();
		}
	}

	public static class DOVirtual
	{
		/// <summary>
		/// ignoreTimeScale is not read here; in DOTween, true makes the delay count unscaled time.
		/// </summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
			DOTween.To(null, delay, null).OnComplete(callback);

		public static Tween Float(float from, float to, float duration, Action<float> onVirtualUpdate) =>
			DOTween.To(null, duration, () => p => onVirtualUpdate(p >= 1 ? to : from + (to - from) * p));
	}

	class TweenHost : MonoBehaviour
	{
		internal List<Tween> tweens = new List<Tween>();

		void Update()
		{
			foreach (Tween t in tweens.ToArray()) t.Update(Time.deltaTime);
			tweens.RemoveAll(t => t.killed);
		}
	}
}
