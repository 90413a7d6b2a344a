/*
 * Shows a LocalizedString field being assigned from plain term names and read back as a string,
 * logging the result each time.
 */
using UnityEngine;

namespace I2.Loc
{
	public class Example_LocalizedString : MonoBehaviour 
	{
		public LocalizedString _MyLocalizedString;
		public string _NormalString;

		[TermsPopup]
		public string _StringWithTermPopup;

		void Start ()
		{
			_MyLocalizedString = "Term1";
			Debug.Log( _MyLocalizedString );

			_MyLocalizedString = "Term2";
			string sValue = _MyLocalizedString;
			Debug.Log (sValue);
		}
	}
}
