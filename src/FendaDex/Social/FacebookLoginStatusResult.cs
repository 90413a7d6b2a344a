/*
 * Callback telling whether the app is still connected, with a message.
 */
namespace FendaDex.Social
{
	public delegate void FetchAppConnectionStatusCallback(bool stillConnected, string message);
}
