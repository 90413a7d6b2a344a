/*
 * Decides once per process whether this run is a fresh install. The static constructor reads the
 * notFirstSession pref and then sets it to true, so the first process to touch TPInstall reports
 * true and later ones report false.
 */
using UnityEngine;
using FendaDex.Persistence;

namespace FendaDex
{
    public static class TPInstall
    {
        const string NOT_FIRST_SESSION_PLAYER_PREFS = "notFirstSession";

        static readonly bool IS_INSTALL;

        static TPInstall()
        {
            IS_INSTALL = !TPPlayerPrefs.Instance.Get<bool>(NOT_FIRST_SESSION_PLAYER_PREFS, false);

            FenleLix.Log("TPInstall initialized. Is New Installation? " + IS_INSTALL);

            TPPlayerPrefs.Instance.Set<bool>(NOT_FIRST_SESSION_PLAYER_PREFS, true);
 
        }

        public static bool IsInstall()
        {
            return IS_INSTALL;
        }
    }
}
