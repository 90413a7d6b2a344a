/*
 * Carries the outcome of a login or logout: whether it succeeded, a message and the provider,
 * which defaults to Facebook; ToString formats all three.
 */
using FendaDex;

namespace Valroren.Social
{
	public class FacebookLogInOutResult
	{
		public bool success;
		public string message;
		public Providers provider;

		public FacebookLogInOutResult(bool success, string message, Providers provider = Providers.Facebook)
		{
			this.success = success;
			this.message = message;
			this.provider = provider;
		}

		public override string ToString()
		{
			return string.Format("FacebookLoginResult: success={0}, message={1}, provider={2}]", success, message, provider);
		}
	}
}
