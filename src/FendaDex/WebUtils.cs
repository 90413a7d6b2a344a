/*
 * Static helpers for talking to the game server over UnityWebRequest. They pick the production or
 * development host, append a path and query, apply headers and a timeout, send the request, and
 * call the handler with the finished request object once it completes. Callers check HasError
 * themselves. Other helpers report reachability and open URLs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace FendaDex
{
    public class WebUtils : IWebUtils
    {
        public enum InternetStatus
        {
            Online,
            Offline
        }

        public delegate void ResponseHandler(UnityWebRequest response);

        public const string TPSERVER_APP_ID_ANDROID = "YOUR_ANDROID_APP_ID";
        public const string TPSERVER_APP_ID_IOS = "YOUR_IOS_APP_ID";
        public const string TPSERVER_API_KEY_ANDROID = "YOUR_ANDROID_API_KEY";
        public const string TPSERVER_API_KEY_IOS = "YOUR_IOS_API_KEY";

        public const string TPSERVER_DEV_ENV_APP_ID_ANDROID = "YOUR_DEV_ANDROID_APP_ID";
        public const string TPSERVER_DEV_ENV_APP_ID_IOS = "YOUR_DEV_IOS_APP_ID";
        public const string TPSERVER_DEV_ENV_API_KEY_ANDROID = "YOUR_DEV_ANDROID_API_KEY";
        public const string TPSERVER_DEV_ENV_API_KEY_IOS = "YOUR_DEV_IOS_API_KEY";

        public const string TPSERVER_DEV_ENV_URL = "https://dev-server.example";
        public const string TPSERVER_URL = "https://server.example";
        /// <summary>
        /// Shared default headers. RemoteFileProvider copies them into a new dictionary before
        /// adding its build key, leaving this one unchanged. The bundle id is read when the static
        /// fields are initialized.
        /// </summary>
        public static Dictionary<string, string> baseHeader = new Dictionary<string, string>
        {
            {"Content-Type", CONTENT_TYPE_JSON},
            {"Accept", CONTENT_TYPE_JSON},
            {"X-Fenbetor-Bundle-Id", Application.identifier}
        };

        private const string CONTENT_TYPE_JSON = "application/json";

        /// <summary>
        /// Timeout is in seconds, 30 by default; isDevEnv selects the development host.
        /// </summary>
        public static void PostRequestTPServer(string urlPathAndQuery, byte[] bodyData,
            Dictionary<string, string> requestHeader, ResponseHandler responseCallback, bool isDevEnv = false,
            int timeout = 30)
        {
            var tpServerUrl = GetTPServerUrl(isDevEnv);
            PostRequest(tpServerUrl, urlPathAndQuery, bodyData, requestHeader, responseCallback, timeout);
        }

        public static void GetRequestTPServer(string urlPathAndQuery, Dictionary<string, string> requestHeader,
            ResponseHandler responseCallback, bool isDevEnv = false, int timeout = 15)
        {
            var tpServerUrl = GetTPServerUrl(isDevEnv);
            GetRequest(tpServerUrl, urlPathAndQuery, requestHeader, responseCallback, timeout);
        }
        
        private static void PostRequest(string urlHost, string urlPathAndQuery, byte[] bodyData,
            Dictionary<string, string> requestHeader, ResponseHandler responseCallback, int timeout = 30)
        {
            // The path is appended with no separator, so it must begin with "/", as
            // "/ads-config/v1/configs?store=..." does.
            var url = string.Format("{0}{1}", urlHost, urlPathAndQuery);
            // Put wraps the byte array in an upload handler, and switching the verb to POST sends
            // that same body as a POST request.
            var postRequest = UnityWebRequest.Put(url, bodyData);
            postRequest.method = UnityWebRequest.kHttpVerbPOST;
            SetRequestHeaders(postRequest, requestHeader);
            postRequest.timeout = timeout;

            var asyncOperation = postRequest.SendWebRequest();
            // The handler receives the request itself, so it can read status, error and body. It
            // runs on completion whether or not the request failed.
            asyncOperation.completed += operation =>
            {
                responseCallback(postRequest);
            };
        }

        private static void GetRequest(string urlHost, string urlPathAndQuery,
            Dictionary<string, string> requestHeader, ResponseHandler responseCallback, int timeout = 15)
        {
            var url = string.Format("{0}{1}", urlHost, urlPathAndQuery);
            var getRequest = UnityWebRequest.Get(url);
            SetRequestHeaders(getRequest, requestHeader);
            getRequest.timeout = timeout;

            var asyncOperation = getRequest.SendWebRequest();
            asyncOperation.completed += operation =>
            {
                responseCallback(getRequest);
            };
        }

        private static void SetRequestHeaders(UnityWebRequest request, Dictionary<string, string> requestHeader)
        {
            foreach (var entry in requestHeader)
            {
                request.SetRequestHeader(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// True for transport failures, such as timeouts and unreachable hosts, as well as for HTTP
        /// error status codes.
        /// </summary>
        public static bool HasError(UnityWebRequest response)
        {
            return response.isNetworkError || response.isHttpError;
        }

        /// <summary>
        /// Reports only the device's reachability setting; Online does not prove the server can be
        /// reached.
        /// </summary>
        public static InternetStatus GetInternetStatus()
        {
            return Application.internetReachability == NetworkReachability.NotReachable
                ? InternetStatus.Offline
                : InternetStatus.Online;
        }

        private static string GetTPServerUrl(bool isDevEnv)
        {
            return isDevEnv ? TPSERVER_DEV_ENV_URL : TPSERVER_URL;
        }

        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }
}
