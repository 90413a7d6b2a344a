using UnityEngine;
using FendaDex;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace FendaDex
{
/// <summary>
/// The TPScreenTracker tracks the team of the user for our production team, they allow us to see which
/// screens of the game the player went through and we can calculate drop off rates, playtimes and style
/// tracking (how much time does the player spend on each screen)
/// 
/// The screen tracker also contains a notification system for popups, if your popup doesn't have a panel
/// you can simply call "AddPopup", that will trigger an event "screen" in the analytics script.
/// just make sure you call RemovePopup when the player has closed it.
/// </summary>
public class TPScreenTracker : MonoBehaviour {
	private static bool initialized = false;

	private static string currentScreen;
	private static string lastScreen;
	private static string penultimateScreen;
	private static string currentScene;
	private const string CLONE_STRING = "(Clone)";

	private const string CURRENT_SCREEN = "current_screen";
	private const string PREVIOUS_SCREEN = "previous_screen";
	private const string PREVIOUS_SCREEN2 = "previous_screen2";

	/// <summary>
	/// Popups stack in the order they were added; the screen reverts to the scene only once this
	/// list is empty, so one that is never removed keeps the scene from being reported again.
	/// </summary>
	static readonly List<string> popups = new List<string>();

	/// <summary>
	/// Adds the popup to the screen popup list.
	/// Please note that while a popup is added,
	/// any popup that goes afterwards will win and be sent to Present Screen.
	/// </summary>
	/// <param name="popupName">Popup name.</param>
	public static void AddPopup(string popupName){
		if (!initialized) {
			Initialize ();
		}
		popups.Add (popupName);
		SetCurrentScreen (popupName);
	}

	/// <summary>
	/// Removes the popup from the popup list, and restores the previous screen.
	/// </summary>
	/// <param name="popupName">Popup name.</param>
	public static void RemovePopup(string popupName){
		if (!initialized) {
			Initialize ();
		}
		// Removes one matching entry; a name added twice must be removed twice before the scene
		// screen is restored.
		popups.Remove (popupName);
		if (popups.Count < 1) {
			// While other popups remain open, the current screen stays on the popup just closed
			// rather than falling back to an earlier popup.
			SetCurrentScreen (currentScene);
		}
	}

	private static string CleanObjectName(string name){
		if (name.Contains (CLONE_STRING)) {
			// Cuts at the first "(Clone)", so "ShopPopup(Clone)" is reported as "ShopPopup".
			return name.Substring (0, name.IndexOf (CLONE_STRING));
		}
		return name;
	}

	//setters and updaters

	private static void SetCurrentScreen(string screenName){
		// The history shifts back one step: penultimate takes last, then last takes current; doing
		// it in the other order would lose the oldest name.
		if (lastScreen != null) {
			penultimateScreen = lastScreen;
			TPSingleton<SyriVik>.Instance.SetUserProperty (PREVIOUS_SCREEN2, penultimateScreen);
		}

		if (currentScreen != null) {
			lastScreen = currentScreen;
			TPSingleton<SyriVik>.Instance.SetUserProperty (PREVIOUS_SCREEN, lastScreen);
		}

		currentScreen = CleanObjectName (screenName);
		TPSingleton<SyriVik>.Instance.SetUserProperty (CURRENT_SCREEN,currentScreen);
		TPSingleton<SyriVik>.Instance.SetScreen (currentScreen);
		List<AnalyticsParameter> parameters = new List<AnalyticsParameter> ();
		parameters.Add (new AnalyticsParameter ("screen_name", currentScreen));
		TPSingleton<SyriVik>.Instance.SendEvent ("screen", parameters);
	}

	private static void Initialize(){
		currentScene = SceneManager.GetActiveScene ().name;
		SetCurrentScreen (currentScene);
		// The handler is attached once per Initialize call; initialized guards the static entry
		// points and Awake alike, so it is attached once.
		SceneManager.sceneLoaded += (scene, mode) => {
			//we clear the popup list, since unity changes content on load screen.
			popups.Clear();
			currentScene = scene.name;
			SetCurrentScreen (scene.name);
		};

		initialized = true;
	}

	void Awake(){
		if (!initialized) {
			Initialize ();
		}
	}

}

public class SpriteManagerEntry{
	public string filePath;
}
}
