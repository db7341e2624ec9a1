using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alrelix
{
	/// <summary>
	/// A named path: its waypoints in world space, in order.
	/// </summary>
	[Serializable]
	public class PathData
	{
		public string pathName;
		public List<Vector3> waypoints = new List<Vector3>();
	}
}
