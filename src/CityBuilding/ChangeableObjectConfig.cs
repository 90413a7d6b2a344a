/*
 * Asset holding one changeable object's id, world position, states and initial state id, creatable
 * from the asset menu.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CityBuilding
{
	[CreateAssetMenu(menuName = "Citybuilding/ChangeableObjectConfig")]
	public class ChangeableObjectConfig : ScriptableObject
	{
		public string ObjId;
		public Vector3 Position;
		public List<ChangeState> States;
		public string InitialState;
	}
}
