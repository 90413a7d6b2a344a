namespace FendaDex
{
    /// <summary>
    /// A local notification to schedule: fireSeconds from now the device shows title and body; id and
    /// tag identify it.
    /// </summary>
    public class TPLocalNotification
    {
        public readonly int id;
        public readonly string title;
        public readonly string body;
        public readonly long fireSeconds;
        public readonly string tag;

        public TPLocalNotification(int id, string title, string body, long fireSeconds, string tag)
        {
            this.id = id;
            this.title = title;
            this.body = body;
            this.fireSeconds = fireSeconds;
            this.tag = tag;
        }
    }
}
