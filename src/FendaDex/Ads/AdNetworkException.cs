using System;

namespace FendaDex.Ads
{
    /// <summary>
    /// An error reported by an ad network, with the network's own error code.
    /// </summary>
    public class AdNetworkException : Exception
    {
        public AdNetworkException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }
    }
}
