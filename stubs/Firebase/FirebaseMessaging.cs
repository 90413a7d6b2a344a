// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the token is raised on the frame after a handler
// subscribes, from a hidden runner. Test hooks: TestToken (the token handed out), SendTestToken (the token is
// refreshed), SendTestMessage (a push arrives).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        static bool tokenPending;
        static FirebaseMessagingRunner runner;

        /// <summary>Test hook: the registration token given to the game.</summary>
        public static string TestToken = "test-fcm-token";

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                tokenPending = true;
                if (runner == null)
                {
                    var go = new GameObject("FirebaseMessaging");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<FirebaseMessagingRunner>();
                }
            }
            remove
            {
                tokenReceived -= value;
            }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Test hook: Firebase refreshes the registration token and hands the new one to the game at once.</summary>
        public static void SendTestToken(string token)
        {
            TestToken = token;
            tokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        }

        /// <summary>Test hook: delivers a push message to the game's handlers at once.</summary>
        public static void SendTestMessage(string from, IDictionary<string, string> data)
        {
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage(from, data)));
        }

        internal static void RaisePendingToken()
        {
            if (tokenPending)
            {
                tokenPending = false;
                tokenReceived?.Invoke(null, new TokenReceivedEventArgs(TestToken));
            }
        }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }

    public sealed class FirebaseMessage
    {
        public FirebaseMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data ?? new Dictionary<string, string>();
        }

        public string From { get; private set; }

        public IDictionary<string, string> Data { get; private set; }
    }

    /// <summary>Hidden object whose Update hands out the token on the frame loop.</summary>
    class FirebaseMessagingRunner : MonoBehaviour
    {
        void Update()
        {
            FirebaseMessaging.RaisePendingToken();
        }
    }
}
