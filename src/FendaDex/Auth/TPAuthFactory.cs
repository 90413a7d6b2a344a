namespace FendaDex.Auth
{
    /// <summary>
    /// Builds the game auth module.
    /// </summary>
    internal static class TPAuthFactory
    {
        public static TPAuth Create()
        {
            return new TPAuth();
        }
    }
}
