using System.Collections.Generic;
using UnityEngine;
using Alrelix;

namespace Alrelix
{
	public enum FollowType
	{
		Once,
	}

	public enum FollowDirection
	{
		Forward,
	}

	/// <summary>
	/// Added to the moving object; a new follow on the same object replaces the old one.
	/// </summary>
	public class PathFollower : MonoBehaviour
	{
		PathData m_Path;
		int      m_Index;
		int      m_Last;
		float    m_Speed;
		bool     m_Log;
		bool     m_LookForward;
		float    m_TurnSpeed;

		public static PathFollower Set(Transform transform, PathData path, int first, int last, float speed)
		{
			var follower = transform.GetComponent<PathFollower>();
			if (follower == null)
			{
				follower = transform.gameObject.AddComponent<PathFollower>();
			}

			follower.m_Path        = path;
			follower.m_Index       = first;
			follower.m_Last        = last;
			follower.m_Speed       = speed;
			follower.m_Log         = false;
			follower.m_LookForward = false;
			follower.enabled       = true;
			return follower;
		}

		/// <summary>
		/// Prints each waypoint as it is reached.
		/// </summary>
		public void Log(bool value)
		{
			m_Log = value;
		}

		/// <summary>
		/// Turns the transform's up axis to the direction of motion at once.
		/// </summary>
		public void SetLookForward(bool value)
		{
			m_LookForward = value;
			m_TurnSpeed   = 0;
		}

		/// <summary>
		/// As SetLookForward, but turning a turnSpeed share of the way each second.
		/// </summary>
		public void SetSmoothLookForward(bool value, float turnSpeed)
		{
			m_LookForward = value;
			m_TurnSpeed   = turnSpeed;
		}

		private void Update()
		{
			Vector3 target = m_Path.waypoints[m_Index];
			Vector3 motion = target - transform.position;
			if (m_LookForward && motion != Vector3.zero)
			{
				Quaternion look = Quaternion.Euler(0, 0, Mathf.Atan2(motion.y, motion.x) * Mathf.Rad2Deg - 90);
				transform.rotation = m_TurnSpeed > 0 ? Quaternion.Slerp(transform.rotation, look, m_TurnSpeed * Time.deltaTime) : look;
			}

			transform.position = Vector3.MoveTowards(transform.position, target, m_Speed * Time.deltaTime);
			if (transform.position == target)
			{
				if (m_Log)
				{
					Debug.Log(m_Path.pathName + " waypoint " + m_Index);
				}
				if (m_Index == m_Last)
				{
					enabled = false;
				}
				else
				{
					m_Index += m_Last > m_Index ? 1 : -1;
				}
			}
		}
	}
}

// Global, as PromoBicycleScript calls these without using Alrelix.
public static class WaypointProExtensions
{
	/// <summary>
	/// Moves the transform through every waypoint of the path, first to last, at speed units per
	/// second.
	/// </summary>
	public static PathFollower FollowPath(this Transform transform, string pathName, float speed, FollowType type, FollowDirection direction)
	{
		PathData path = WaypointManager.instance.GetPathData(pathName);
		return PathFollower.Set(transform, path, 0, path.waypoints.Count - 1, speed);
	}

	/// <summary>
	/// Moves the transform along the path from the waypoint nearest to it to the waypoint
	/// nearest to point, and stops there.
	/// </summary>
	public static PathFollower FollowPathToPoint(this Transform transform, string pathName, Vector3 point, float speed)
	{
		PathData path = WaypointManager.instance.GetPathData(pathName);
		return PathFollower.Set(transform, path, Nearest(path.waypoints, transform.position), Nearest(path.waypoints, point), speed);
	}

	static int Nearest(List<Vector3> waypoints, Vector3 point)
	{
		int nearest = 0;
		for (int i = 1; i < waypoints.Count; i++)
		{
			if (Vector2.Distance(waypoints[i], point) < Vector2.Distance(waypoints[nearest], point))
			{
				nearest = i;
			}
		}
		return nearest;
	}
}
