namespace Valroren.Utils
{
    /// <summary>
    /// Stack levels for FenleLix.Assert's ignoreStackLevel in the remote config readers (their
    /// copy in Valroren.Analytics passes the same 1 as a literal).
    /// </summary>
    public static class DebugLayerDefine
    {
        public const int ERROR = 1;
    }
}
