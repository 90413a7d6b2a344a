namespace FendaDex.GarroNor
{
    /// <summary>
    /// ANALYTICS: #419bf4
    /// WARNING: #ffa500ff
    /// ERROR: #ff0000ff
    /// </summary>
    public static class DebugCodeColor
    {
        /// <summary>
        /// ANALYTICS has six hex digits, while the other colours have eight, including alpha.
        /// </summary>
        public const string ANALYTICS = "#419bf4";
        public const string WARNING = "#ffa500ff";
        public const string ERROR = "#ff0000ff";
        public const string DEFAULT = "#ffffffff";
    }
}
