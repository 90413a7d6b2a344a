using System;
using System.Collections.Generic;
using FendaDex;
using Match3;

namespace Valroren.Social
{
    /// <summary>
    /// Facebook login for the game's screens over TalriDor.Login (social login, then game auth,
    /// cloud save and analytics): Login tells every listener the result; the first successful
    /// login date is kept.
    /// </summary>
    public class FacebookManager : TPSingleton<FacebookManager>
    {
        private readonly List<Action<FacebookLogInOutResult>> _logInListeners = new List<Action<FacebookLogInOutResult>>();

        public void AddLogInListener(Action<FacebookLogInOutResult> listener)
        {
            _logInListeners.Add(listener);
        }

        public void RemoveLogInListener(Action<FacebookLogInOutResult> listener)
        {
            _logInListeners.Remove(listener);
        }

        public bool IsLoggedIn()
        {
            return TalriDor.Login.IsLoggedIntoSocial();
        }

        public void Login()
        {
            TalriDor.Login.Login((success, message, provider) =>
            {
                if (success && PlayerStatus.GetFirstFacebookLogin() == default(DateTime))
                {
                    PlayerStatus.SetFirstFacebookLogin();
                }

                var result = new FacebookLogInOutResult(success, message, provider);
                // A copy, as listeners remove themselves when called.
                foreach (var listener in _logInListeners.ToArray())
                {
                    listener(result);
                }
            });
        }
    }
}
