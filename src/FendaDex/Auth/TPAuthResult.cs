namespace FendaDex.Auth
{
    /// <summary>
    /// Outcome of an ID token request: on success Token holds the token, otherwise Message tells
    /// why there is none.
    /// </summary>
    public class TPAuthResult
    {
        public bool Success { get; private set; }

        public string Token { get; private set; }

        public string Message { get; private set; }

        public TPAuthResult(bool success, string token, string message)
        {
            Success = success;
            Token = token;
            Message = message;
        }
    }
}
