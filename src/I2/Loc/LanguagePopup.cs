/*
 * A component holding a reference to a LanguageSource, with no behavior.
 */
using UnityEngine;

namespace I2.Loc
{
	public class LanguagePopup : MonoBehaviour 
	{
		public LanguageSource Source;   
	}

}
