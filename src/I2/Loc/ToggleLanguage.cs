/*
 * Cycles through all languages, switching every three seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public class ToggleLanguage : MonoBehaviour
	{
		void Start()
		{
			Invoke("test", 3);
		}

		void test()
		{
			List<string> languages = LocalizationManager.GetAllLanguages();
			int currIndex = languages.IndexOf(LocalizationManager.CurrentLanguage);
			// An unlisted current language restarts at the first; otherwise it wraps, e.g. index 2
			// of 3 becomes 0.
			if (currIndex < 0)
			{
				currIndex = 0;
			}
			else currIndex = (currIndex + 1) % languages.Count;
			LocalizationManager.CurrentLanguage = languages[currIndex];

			Invoke("test", 3);

		}
	}
}
