/*
 * Store platforms the app can target: google, apple or amazon.
 */
namespace FendaDex
{
    public enum Store
    {
        google,
        apple,
        amazon
    }
}
