namespace FendaDex
{
    /// <summary>
    /// TP status code.
    /// </summary>
    public enum TPStatusCode
    {
        FILE_NOT_FOUND = 4,
        OPERATION_CANCELLED = 3,
        ERROR_OPERATION = 2,
        ERROR_NO_INTERNET = 1,
        /// <summary>
        /// OK is 0, so a default TPStatusCode reads as success.
        /// </summary>
        OK = 0
    }
}
