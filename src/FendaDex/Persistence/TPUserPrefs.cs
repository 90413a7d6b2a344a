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

        public override string ToString()
        {
            return string.Format("{0} ({1}) = {2}", id, type, value);
        }
    }
}
