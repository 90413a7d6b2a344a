/*
 * Keeps one rating component alive across scenes, builds store links from the app identifier, and
 * reports rating button choices as analytics. The instance property returns an existing component
 * or makes one; Awake registers it and completes the URLs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FendaDex
{
	public class TPRating : MonoBehaviour
	{
		public string appleAppUrl = "itms-apps://itunes.apple.com/app/id";
		public string androidAppUrl = "https://play.google.com/store/apps/details?id=";
		
		private bool _initialized = false;

		private static TPRating _instance;

		public static TPRating instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<TPRating>();

					if(_instance == null)
					{
						GameObject gameObject = new GameObject();
						_instance = gameObject.AddComponent<TPRating>();
						gameObject.name = "TPRating";
					}
				}

				return _instance;
			}

			// Refuses to replace an existing instance, so a second component's Awake only logs an
			// error and does not take over.
			private set
			{
				if (_instance != null)
				{
					Debug.LogError("TPRating: Should not create another instance");
					return;
				}

				_instance = value;
			}
		}

		public static void ShowRatingPopup(string scene)
		{
			SceneManager.LoadScene(scene, LoadSceneMode.Additive);
		}

		public static void RateButtonEvent()
		{
			var data = new Dictionary<string, string>();
			data.Add("rating", "rate");
			SyriVik.instance.SendEvent("tp_rating", data);
			
			// Reading instance creates the component if none exists, and its Awake runs inside
			// AddComponent, so the identifier is already appended when the URL is read.
			Application.OpenURL(instance.androidAppUrl);
		}

		public static void LaterButtonEvent()
		{
			var data = new Dictionary<string, string>();
			data.Add("rating", "later");
			SyriVik.instance.SendEvent("tp_rating", data);
		}

		public static void NeverButtonEvent()
		{
			var data = new Dictionary<string, string>();
			data.Add("rating", "never");
			SyriVik.instance.SendEvent("tp_rating", data);
		}
		
		void Init()
		{
			// Prevents the identifier from being appended a second time to both URLs.
			if (_initialized)
			{
				return;
			}

			_initialized = true;

			androidAppUrl += Application.identifier;
			appleAppUrl += Application.identifier;
		}

		void Awake()
		{
			instance = this;
			Init();
		
			DontDestroyOnLoad(this);		
		}
	}
}
