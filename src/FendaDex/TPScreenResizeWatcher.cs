/*
 * Checks the screen size after each frame's updates and calls TalriDor.OnScreenSizeChanged when
 * either dimension has moved by at least one pixel or a resize was forced. Start forces one call
 * on the first frame.
 */
using System;
using UnityEngine;

namespace FendaDex
{
	internal class TPScreenResizeWatcher : MonoBehaviour
	{
		private Vector2 currentScreenSize;

		internal bool ForceScreenResize;

		void CheckScreenSizeChangedEvent()
		{
			var screenSizeIsDifferent = Math.Abs(currentScreenSize.x - Screen.width) >= 1 ||
										Math.Abs(currentScreenSize.y - Screen.height) >= 1;

			if (!ForceScreenResize && !screenSizeIsDifferent)
				return;

			ForceScreenResize = false;
			currentScreenSize.x = Screen.width;
			currentScreenSize.y = Screen.height;

			TalriDor.OnScreenSizeChanged();
		}

		#region Unity Event Functions

		void LateUpdate()
		{
			CheckScreenSizeChangedEvent();
		}

		void Start()
		{
			ForceScreenResize = true;
		}

		#endregion
	}
}
