namespace FendaDex.Social
{
    /// <summary>
    /// A user of the social network (Facebook): id, name and profile picture URL.
    /// </summary>
    public class TPSocialUser
    {
        public string Id { get; private set; }

        public string PictureUrl { get; private set; }

        public string Name { get; private set; }

        public TPSocialUser(string id, string pictureUrl, string name)
        {
            Id = id;
            PictureUrl = pictureUrl;
            Name = name;
        }
    }
}
