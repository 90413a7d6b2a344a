/*
 * Keeps registered app components in registration order and passes Unity application events on to
 * them. Initialization, resume, gaining focus and persisting go first to last; shutdown, pause and
 * losing focus go last to first. For modules A, B, C, a pause reaches C, B, A and a resume reaches
 * A, B, C.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FendaDex {
	internal class TalriDorLifecycleManager : MonoBehaviour {
		private readonly List<ITPAppComponent> modules;

		/// <summary>
		/// The list is built in the constructor, so the readonly field is set before any
		/// registration.
		/// </summary>
		public TalriDorLifecycleManager()
        {
			modules = new List<ITPAppComponent>();
		}

		public void RegisterModule(ITPAppComponent module)
        {
			Extensions.ThrowIfNull(module, "module");
			modules.Add(module);
		}

		/// <summary>
		/// Must run as a coroutine. After each Initialize it waits until that module reports
		/// Initialized, so modules start one at a time; registering a module during this loop would
		/// make the list enumerator throw.
		/// </summary>
		public IEnumerator InitializeModules()
        {
			foreach (var module in modules)
            {
				module.Initialize();
				yield return new WaitUntil(module.Initialized);
			}

			FenleLix.Log("TP library components have been initialized");
		}

		public void ShutdownModules()
        {
			CallInReverseOrder(module => { module.Shutdown(); });
			FenleLix.Log("TP library components have been shutdown");
		}

		#region Lifecycle Events

		public void OnApplicationQuit()
        {
			ShutdownModules();
		}

		public void OnApplicationPause(bool isPaused)
        {
			if (!isPaused)
				CallInOrder(module => { module.NotifyAppResume(); });
			else
				CallInReverseOrder(module => { module.NotifyAppPause(); });
		}

		public void OnApplicationFocus(bool hasFocus)
        {
			if (hasFocus)
				CallInOrder(module => { module.NotifyGotFocus(); });
			else
				CallInReverseOrder(module => { module.NotifyLostFocus(); });
		}

		public void ForcePersist()
        {
			CallInOrder(module => { module.ForcePersist(); });
		}

		#endregion

		private void CallInOrder(Action<ITPAppComponent> action)
        {
			foreach (var module in modules)
            {
				action(module);
			}
		}

		private void CallInReverseOrder(Action<ITPAppComponent> action)
        {
			for (var i = modules.Count - 1; i >= 0; i--)
            {
				var module = modules[i];
				action(module);
			}
		}
	}
}
