/*
 * A skin entry that carries a prefab, which PostBonusPopup instantiates as its icon.
 */
using System;
using UnityEngine;
namespace Valroren.Skins
{
	[Serializable]
	public class PrefabSkin : BaseSkin
	{
		public GameObject prefab;
	}
}
