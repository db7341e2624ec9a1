// Stand-in for the ad library's main-thread dispatcher (AdmobAdLib): runs queued actions in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdmobAdLib
{
	public class UnityMainThreadDispatcher : MonoBehaviour
	{
		public static UnityMainThreadDispatcher Instance;
		Queue<Action> m_Queue = new Queue<Action>();

		void Awake()
		{
			Instance = this;
		}

		public void Enqueue(Action action)
		{
			lock (m_Queue) m_Queue.Enqueue(action);
		}

		void Update()
		{
			Action[] now;
			lock (m_Queue) { now = m_Queue.ToArray(); m_Queue.Clear(); }
			foreach (Action a in now) a();
		}
	}
}
