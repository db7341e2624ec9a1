// Stand-in for DOTween (DG.Tweening): the shortcut methods that tween transforms, renderers, materials and lights.
using System;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// DOTween's RotateMode also has WorldAxisAdd, which this stub leaves out.
	/// </summary>
	public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

	public static class ShortcutExtensions
	{
		static Tween F(UnityEngine.Object o, float d, Func<float> get, Action<float> set, float to) =>
			DOTween.To(o, d, () => { float s = get(); return p => set(p >= 1 ? to : s + (to - s) * p); });

		static Tween V(UnityEngine.Object o, float d, Func<Vector3> get, Action<Vector3> set, Vector3 to) =>
			DOTween.To(o, d, () => { Vector3 s = get(); return p => set(p >= 1 ? to : s + (to - s) * p); });

		static Tween C(UnityEngine.Object o, float d, Func<Color> get, Action<Color> set, Color to) =>
			DOTween.To(o, d, () =>
			{
				Color s = get();
				return p => set(p >= 1 ? to : new Color(s.r + (to.r - s.r) * p, s.g + (to.g - s.g) * p, s.b + (to.b - s.b) * p, s.a + (to.a - s.a) * p));
			});

		static Vector3 X(Vector3 v, float x) { v.x = x; return v; }
		static Vector3 Y(Vector3 v, float y) { v.y = y; return v; }

		public static Tween DOMove(this Transform t, Vector3 endValue, float duration) =>
			V(t, duration, () => t.position, v => t.position = v, endValue);

		public static Tween DOMoveX(this Transform t, float endValue, float duration) =>
			F(t, duration, () => t.position.x, x => t.position = X(t.position, x), endValue);

		public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
			V(t, duration, () => t.localPosition,
				v => t.localPosition = snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v, endValue);

		public static Tween DOLocalMoveX(this Transform t, float endValue, float duration) =>
			F(t, duration, () => t.localPosition.x, x => t.localPosition = X(t.localPosition, x), endValue);

		public static Tween DOLocalMoveY(this Transform t, float endValue, float duration) =>
			F(t, duration, () => t.localPosition.y, y => t.localPosition = Y(t.localPosition, y), endValue);

		public static Tween DOScale(this Transform t, Vector3 endValue, float duration) =>
			V(t, duration, () => t.localScale, v => t.localScale = v, endValue);

		public static Tween DOScale(this Transform t, float endValue, float duration) =>
			t.DOScale(new Vector3(endValue, endValue, endValue), duration);

		public static Tween DOScaleX(this Transform t, float endValue, float duration) =>
			F(t, duration, () => t.localScale.x, x => t.localScale = X(t.localScale, x), endValue);

		public static Tween DOScaleY(this Transform t, float endValue, float duration) =>
			F(t, duration, () => t.localScale.y, y => t.localScale = Y(t.localScale, y), endValue);

		public static Tween DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			Rotate(t, false, endValue, duration, mode);

		public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			Rotate(t, true, endValue, duration, mode);

		static float Wrap(float a) => ((a % 360 + 540) % 360) - 180;

		static Tween Rotate(Transform t, bool local, Vector3 to, float d, RotateMode mode) =>
			DOTween.To(t, d, () =>
			{
				Quaternion q = local ? t.localRotation : t.rotation;
				Vector3 s = local ? t.localEulerAngles : t.eulerAngles;
				Vector3 e = mode == RotateMode.Fast ? s + new Vector3(Wrap(to.x - s.x), Wrap(to.y - s.y), Wrap(to.z - s.z)) : to;
				return p =>
				{
					if (mode == RotateMode.LocalAxisAdd) { if (local) t.localRotation = q * Quaternion.Euler(to * p); else t.rotation = q * Quaternion.Euler(to * p); }
					else if (local) t.localEulerAngles = p >= 1 ? to : s + (e - s) * p;
					else t.eulerAngles = p >= 1 ? to : s + (e - s) * p;
				};
			});

		// Swings vibrato half-times about the start, fading out; backward swings are scaled by elasticity.
		static float Swing(float p, int vibrato, float elasticity)
		{
			float o = (1 - p) * (float)Math.Sin(p * Math.PI * vibrato);
			return o < 0 ? o * elasticity : o;
		}

		public static Tween DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity) =>
			DOTween.To(t, duration, () => { Vector3 s = t.localEulerAngles; return p => t.localEulerAngles = s + punch * Swing(p, vibrato, elasticity); });

		/// <summary>
		/// This stub moves all three axes by the same offset along a fixed curve of 10 swings;
		/// DOTween's DOShakeScale also takes vibrato and randomness (defaults 10 and 90) and shakes
		/// in random directions.
		/// </summary>
		public static Tween DOShakeScale(this Transform t, float duration, float strength) =>
			DOTween.To(t, duration, () => { Vector3 s = t.localScale; return p => t.localScale = s + Vector3.one * (strength * Swing(p, 10, 1)); });

		/// <summary>
		/// This stub returns nothing, where DOTween's DOKill returns how many tweens it killed and
		/// takes an optional complete flag that first sends them to their end.
		/// </summary>
		public static void DOKill(this Component target)
		{
			foreach (Tween t in DOTween.Host.tweens) if ((object)t.target == target) t.Kill();
		}

		public static Tween DOColor(this SpriteRenderer r, Color endValue, float duration) =>
			C(r, duration, () => r.color, c => r.color = c, endValue);

		public static Tween DOFade(this SpriteRenderer r, float endValue, float duration) =>
			F(r, duration, () => r.color.a, a => { Color c = r.color; c.a = a; r.color = c; }, endValue);

		public static Tween DOColor(this Material m, Color endValue, float duration) =>
			C(m, duration, () => m.color, c => m.color = c, endValue);

		public static Tween DOColor(this Material m, Color endValue, string property, float duration) =>
			C(m, duration, () => m.GetColor(property), c => m.SetColor(property, c), endValue);

		public static Tween DOFloat(this Material m, float endValue, string property, float duration) =>
			F(m, duration, () => m.GetFloat(property), v => m.SetFloat(property, v), endValue);

		public static Tween DOIntensity(this Light l, float endValue, float duration) =>
			F(l, duration, () => l.intensity, v => l.intensity = v, endValue);
	}
}
