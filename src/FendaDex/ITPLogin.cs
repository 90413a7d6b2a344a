using FendaDex.Social;

namespace FendaDex
{
    /// <summary>
    /// 登录状态反馈
    /// </summary>
    public delegate void ITPLoginResult(bool success, string message, Providers provider = Providers.Facebook);

    /// <summary>
    /// 登录接口
    /// default login service is facebook.
    /// </summary>
    public interface ITPLogin
    {
        TPLoginUser LoggedUser { get; }

        /// <summary>
        /// Provider defaults to Facebook in this delegate and in Login and Logout, so leaving it
        /// out means Facebook.
        /// </summary>
        event ITPLoginResult OnLogin;

        /// <summary>
        /// Logout reports through the same delegate shape, so success and message describe the
        /// logout.
        /// </summary>
        event ITPLoginResult OnLogout;

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="provider"></param>
        void Login(ITPLoginResult callback = null, Providers provider = Providers.Facebook);

        /// <summary>
        /// 注销
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="provider"></param>
        void Logout(ITPLoginResult callback = null, Providers provider = Providers.Facebook);

        /// <summary>
        /// 是否已经登录社会化平台
        /// </summary>
        /// <returns></returns>
        bool IsLoggedIntoSocial();
    }
}
