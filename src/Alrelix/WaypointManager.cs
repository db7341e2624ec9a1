/*
 * Looks up PathData by name for the whole scene. The first read of instance finds the scene's
 * WaypointManager and builds the name dictionary from pathList.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alrelix
{
	public class WaypointManager : MonoBehaviour
	{
		public List<PathData> pathList = new List<PathData>();

		public static WaypointManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<WaypointManager>();
					_instance.Init();
				}

				return _instance;
			}
		}

		static WaypointManager       _instance;
		Dictionary<string, PathData> _pathDic;

		public PathData selected { get; set; }

		void Init()
		{
			_pathDic = new Dictionary<string, PathData>(pathList.Count);
			for (int i = 0; i < pathList.Count; i++)
			{
				// Dictionary.Add throws on a repeated pathName, so path names must be unique.
				_pathDic.Add(pathList[i].pathName, pathList[i]);
			}
		}

		public PathData GetPathData(string pathName)
		{
			if (_pathDic.ContainsKey(pathName))
				return _pathDic[pathName];
			// An unknown name gives null, not an error.
			return null;
		}
	}
}
