namespace FendaDex.Security
{
    /// <summary>
    /// Stack levels for FenleLix.Assert's ignoreStackLevel: User reports from the calling method.
    /// </summary>
    public static class Target
    {
        public const int User = 0;
    }
}
