/*
 * Fixed-language handlers all route through SetLanguage, which changes the current language only
 * when that language is available.
 */
using UnityEngine;

namespace I2.Loc
{
	public class tk2dChangeLanguage : MonoBehaviour 
	{
		public void SetLanguage_English ()
		{
			SetLanguage ("English");
		}

		public void SetLanguage_French ()
		{
			SetLanguage ("French");
		}

		public void SetLanguage_Spanish ()
		{
			SetLanguage ("Spanish");
		}

		public void SetLanguage( string LangName )
		{
			if (LocalizationManager.HasLanguage (LangName))
				LocalizationManager.CurrentLanguage = LangName;
		}
	}
}
