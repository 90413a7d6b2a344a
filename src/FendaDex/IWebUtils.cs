/*
 * Abstraction for opening a URL, so the call can be replaced.
 */
namespace FendaDex
{
    public interface IWebUtils
    {
        void OpenURL(string url);
    }
}
