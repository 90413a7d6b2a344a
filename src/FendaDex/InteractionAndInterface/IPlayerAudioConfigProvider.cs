namespace FendaDex.InteractionAndInterface
{
    /// <summary>
    /// Separate switches let sound effects and music be turned off independently.
    /// </summary>
    public interface IPlayerAudioConfigProvider
    {
        /// <summary>
        /// Gets a value indicating whether SFX are enabled or not.
        /// </summary>
        bool IsSoundFXEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether game music is enabled or not.
        /// </summary>
        bool IsMusicEnabled { get; }
    }
}
