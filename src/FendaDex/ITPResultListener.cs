/*
 * Generic listener that gets the result on success, or a status code and an optional message on
 * failure.
 */
namespace FendaDex
{
    public interface ITPResultListener<T>
    {
        void OnSuccess(T result);

        void OnFail(TPStatusCode result, string errorMessage = null);
    }
}
