/*
 * Scene component that configures AppsFlyer. Awake caches the bundle identifier, and Start passes
 * the debug flag, key, that identifier and the GCM project number to AppsFlyer, asking for
 * conversion data with this class's name as the callback target. RatingFactory.Create reads
 * IOSAppID from it on iOS.
 */
using UnityEngine;

namespace FendaDex
{
	public class TalriDorTracker : MonoBehaviour
	{
        public string appsFlyerKey = string.Empty;
        public string IOSAppID = string.Empty;
        public string GCMNumber = "YOUR_GCM_PROJECT_NUMBER";

        private bool _isDebug;
        private bool _tokenSent;

        private string _appBundle;
        private string _callbackClassName = typeof(TalriDorTracker).Name;

        void Awake()
        {
            _appBundle = Application.identifier;
        }

        void Start()
        {
            AppsFlyer.setIsDebug(_isDebug);
            AppsFlyer.setAppsFlyerKey(appsFlyerKey);
            AppsFlyer.setAppID(_appBundle);
            AppsFlyer.init(appsFlyerKey);
            AppsFlyer.loadConversionData(_callbackClassName);
            AppsFlyer.setGCMProjectNumber(GCMNumber);
        }

        void Update()
        {
        }

    }

}
