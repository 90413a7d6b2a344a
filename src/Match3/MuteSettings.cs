using System;

namespace Match3
{
    /// <summary>
    /// The player's mute choices, stored as an int by PlayerStatus; 0 mutes nothing.
    /// </summary>
    [Flags]
    public enum MuteSettings
    {
        MuteSFX = 1,
        MuteBGM = 2
    }
}
