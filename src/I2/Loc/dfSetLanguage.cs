/*
 * On click, switches to the configured language if it exists.
 */
using UnityEngine;

namespace I2.Loc
{
	public class dfSetLanguage : MonoBehaviour 
	{
		public string Language;
		void OnClick()
		{
			if (LocalizationManager.HasLanguage (Language))
				LocalizationManager.CurrentLanguage = Language;
		}
	}
}
