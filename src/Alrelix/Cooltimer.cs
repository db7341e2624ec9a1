/*
 * Runs a one-shot countdown on a GameObject, fires a callback when it reaches zero, then removes
 * itself.
 */
using System;
using UnityEngine;

namespace Alrelix
{
	public class Cooltimer : MonoBehaviour
	{
		public float  cooltime;
		public Action onFinished;

		//==========================================================================
		public static Cooltimer Set(Component component, float cooltime, Action onFinished)
		{
			// Reusing an existing timer means a second Set on the same object replaces the pending
			// time and callback instead of adding a second countdown.
			var timer = component.GetComponent<Cooltimer>();
			if (timer == null)
			{
				timer = component.gameObject.AddComponent<Cooltimer>();
			}
			
			timer.cooltime   = cooltime;
			timer.onFinished = onFinished;
			return timer;
		}

		//==========================================================================
		private void Update()
		{
			// Clamped at zero, so a cooltime of zero or less fires on the first Update.
			cooltime = Mathf.Max(0, cooltime - Time.smoothDeltaTime);
			if (cooltime <= 0)
			{
				onFinished?.Invoke();
				Destroy(this);
			}
		}
	}
}
