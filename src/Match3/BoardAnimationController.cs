namespace Match3
{
    /// <summary>
    /// Tells whether a board animation (swap, match, cascade) is running; the end-of-level popups
    /// wait until none runs. The board's animations are not part of this code, so none ever runs.
    /// A scene singleton.
    /// </summary>
    public class BoardAnimationController : TPSingleton<BoardAnimationController>
    {
        public bool IsAnyAnimationRunning()
        {
            return false;
        }
    }
}
