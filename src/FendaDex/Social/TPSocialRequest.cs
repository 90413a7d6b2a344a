using System;

namespace FendaDex.Social
{
    /// <summary>
    /// An app request of the social network: a gift sent to the player or a gift asked of the
    /// player, with the object it is about and who sent it to whom.
    /// </summary>
    public class TPSocialRequest
    {
        public enum RequestType
        {
            SEND,
            ASKFOR,
            OTHER
        }

        public readonly string objectId;
        public readonly string objectTitle;
        public readonly string message;
        public readonly string data;
        public readonly string requestId;
        public readonly TPSocialUser from;
        public readonly TPSocialUser to;
        public readonly RequestType requestType;
        public readonly string createdTime;

        public TPSocialRequest(string objectId, string objectTitle, string message, string data, string requestId,
            TPSocialUser from, TPSocialUser to, RequestType requestType, string createdTime)
        {
            this.objectId = objectId;
            this.objectTitle = objectTitle;
            this.message = message;
            this.data = data;
            this.requestId = requestId;
            this.from = from;
            this.to = to;
            this.requestType = requestType;
            this.createdTime = createdTime;
        }

        /// <summary>
        /// Maps the Facebook action type ("send", "askfor", in any case) to a request type;
        /// anything else is OTHER.
        /// </summary>
        public static RequestType GetRequestTypeByFacebook(string actionType)
        {
            if (string.Equals(actionType, "send", StringComparison.OrdinalIgnoreCase))
            {
                return RequestType.SEND;
            }

            if (string.Equals(actionType, "askfor", StringComparison.OrdinalIgnoreCase))
            {
                return RequestType.ASKFOR;
            }

            return RequestType.OTHER;
        }
    }
}
