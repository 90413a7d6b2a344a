namespace Valroren.RemoteConfig
{
    public static class StringUtils
    {
        /// <summary>
        /// Reads a remote config flag: "true" (any case) or "1" is true; anything else, null
        /// included, is false.
        /// </summary>
        public static bool ToBool(string value)
        {
            if (value == null)
            {
                return false;
            }

            var trimmed = value.Trim();
            return trimmed == "1" || string.Equals(trimmed, "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
