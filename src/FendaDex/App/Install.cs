namespace FendaDex.App
{
    /// <summary>
    /// First-install flag for the app start-up. It hands on to TPInstall, which alone reads and
    /// writes the "notFirstSession" flag, so both names give the same answer in one process.
    /// </summary>
    public static class Install
    {
        public static bool IsInstall()
        {
            return TPInstall.IsInstall();
        }
    }
}
