namespace Match3
{
    /// <summary>
    /// Counts the board animations running (swaps, matches, cascades). The end-of-level popups
    /// wait until none runs. The board calls BeginAnimation/EndAnimation around each one. A
    /// scene singleton.
    /// </summary>
    public class BoardAnimationController : TPSingleton<BoardAnimationController>
    {
        public int RunningAnimations { get; private set; }

        public void BeginAnimation()
        {
            RunningAnimations++;
        }

        public void EndAnimation()
        {
            if (RunningAnimations > 0)
            {
                RunningAnimations--;
            }
        }

        public bool IsAnyAnimationRunning()
        {
            return RunningAnimations > 0;
        }
    }
}
