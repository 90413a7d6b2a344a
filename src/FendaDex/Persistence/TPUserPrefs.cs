namespace FendaDex.Persistence
{
    /// <summary>
    /// One entry of TPPlayerPrefs: its id, the type it was stored as and its value as JSON.
    /// </summary>
    public class TPUserPrefs
    {
        public string id;

        public string type;

        public string value;
    }
}
