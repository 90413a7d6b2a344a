namespace Match3
{
    /// <summary>
    /// What follows a lost level (lives, booster suggestion, game over); one strategy per game context.
    /// </summary>
    public interface IMatch3RetryFlow
    {
        void TriggerRetryFlow();
    }
}
