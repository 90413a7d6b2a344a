// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the token is raised on the frame after a handler
// subscribes. Test hooks: TestToken (the token handed out), SendTestToken (the token is refreshed).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        static bool tokenPending;

        /// <summary>Test hook: the registration token given to the game.</summary>
        public static string TestToken = "test-fcm-token";

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                tokenPending = true;
                Engine.Post(RaisePendingToken);
            }
            remove
            {
                tokenReceived -= value;
            }
        }

        /// <summary>No push message arrives here.</summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Test hook: Firebase refreshes the registration token and hands the new one to the game at once.</summary>
        public static void SendTestToken(string token)
        {
            TestToken = token;
            tokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        }

        static void RaisePendingToken()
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
        public FirebaseMessage Message { get; private set; }
    }

    public sealed class FirebaseMessage
    {
        public string From { get; private set; }

        public IDictionary<string, string> Data { get; private set; }
    }
}
