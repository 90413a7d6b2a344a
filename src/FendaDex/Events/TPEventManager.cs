namespace FendaDex.Events
{
    /// <summary>
    /// In-process event bus. Nothing in this game listens to its events, so a dispatched event
    /// goes nowhere.
    /// </summary>
    public static class TPEventManager
    {
        public static void DispatchEvent(object evt)
        {
        }
    }
}
