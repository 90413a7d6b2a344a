/*
 * Static registry mapping object ids to merged ChangeableObjectConfig instances. Reset replaces
 * the dictionary, and AddChangeableObjects merges one config list into it. LoadChangeableObjects
 * rebuilds the registry from every loaded DLC. The dictionary is null until Reset runs, so any
 * lookup needs a prior load.
 */
using System.Collections.Generic;
using Valroren.CityBuilding;
using FendaDex;
using UnityEngine;

namespace CityBuilding
{
	public class ChangeableObjectPool
	{
		public static Dictionary<string, ChangeableObjectConfig> ChangeableObjs;

		public static ChangeableObjectConfig GetChangeableObject(string uniqueId)
		{
			// Returns null for an unknown id. A null uniqueId makes ContainsKey throw.
			return ChangeableObjs.ContainsKey(uniqueId) ? ChangeableObjs[uniqueId] : null;
		}

		public static void LoadChangeableObjects()
		{
			Reset();

			var loadedDLCs = Valroren.CityBuilding.StoryDLCManager.Instance.LoadedDLCs;
			foreach (var story in loadedDLCs)
			{
				var changeableObjectList = story.GetChangleableObjectDlcConfig();
				AddChangeableObjects(changeableObjectList);
			}
		}

		public static void Reset()
		{
			ChangeableObjs = new Dictionary<string, ChangeableObjectConfig>();
		}

		public static void AddChangeableObjects(MapElementConfigsList changeableObjectList)
		{
			if (changeableObjectList == null)
				return;
			
			var changeableObjectConfigs = changeableObjectList.Configs;

			if (changeableObjectConfigs == null)
			{
				FenleLix.LogError("ChangeableObjectPool: list of configs is null");
				return;
			}

			foreach (var changeableObject in changeableObjectConfigs)
			{
				//Build new objects
				if (!ChangeableObjs.ContainsKey(changeableObject.ObjId))
				{
					// A fresh instance with a new list is built so that later AddRange calls do
					// not alter the loaded asset's list. Position and InitialState come only from
					// the first list that names the id.
					var coConfig = ScriptableObject.CreateInstance<ChangeableObjectConfig>();
                    coConfig.ObjId = changeableObject.ObjId;
					coConfig.Position = changeableObject.Position;
					coConfig.States = new List<ChangeState>(changeableObject.States);
					coConfig.InitialState = changeableObject.InitialState;

					ChangeableObjs.Add(coConfig.ObjId, coConfig);
				}
				//Link existing objects with their Dlc
				else
				{
					// Later entries only append states and duplicates are kept. Since callers use
					// Find, the earliest state with a given id wins.
					ChangeableObjs[changeableObject.ObjId].States.AddRange(changeableObject.States);
				}
			}
		}
	}
}
