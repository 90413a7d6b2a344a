namespace FendaDex
{
    /// <summary>
    /// Switches the audio mixer between the default snapshot and the one used while a popup is
    /// open.
    /// </summary>
    public static class AudioManager
    {
        public const string DEFAULT_SNAPSHOT = "Default";
        public const string POPUP_SNAPSHOT = "Popup";

        public static void TransitionToPopupSnapshot(float time)
        {
            TalriDor.Audio.TransitionToSnapshot(POPUP_SNAPSHOT, time);
        }

        public static void TransitionToDefaultSnapshot(float time = 0f)
        {
            TalriDor.Audio.TransitionToSnapshot(DEFAULT_SNAPSHOT, time);
        }
    }
}
