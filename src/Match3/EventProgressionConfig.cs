namespace Match3
{
    /// <summary>
    /// The stage list of an event (shipped in the event's bundle). The remote progression overrides
    /// are positions of the main progression, so an event's stages are always its own.
    /// </summary>
    public class EventProgressionConfig : ProgressionConfig
    {
        protected override ProgressionRemoteConfig _progressionRemoteConfig
        {
            get
            {
                return null;
            }
        }
    }
}
