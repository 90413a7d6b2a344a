/*
 * Rewrites the main translation when localization is modified, substituting a placeholder with
 * another term's translation; null or empty translations are left unchanged.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
	public class CallbackNotification : MonoBehaviour
	{
		public void OnModifyLocalization()
		{
			if (string.IsNullOrEmpty(Localize.MainTranslation))
				return;

			// Replace {PLAYER_COLOR} with its corresponding term
			string colorAlias = LocalizationManager.GetTermTranslation("Color/Red");
			Localize.MainTranslation = Localize.MainTranslation.Replace("{PLAYER_COLOR}", colorAlias);
		}
	}
}
