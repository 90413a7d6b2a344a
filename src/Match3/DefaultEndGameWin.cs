/*
 * Runs the shared stage-clear steps, then adds one shell to the player's current count, tagged
 * with a reward source string.
 */
using Valroren;

namespace Match3
{
    public class DefaultEndGameWin : StrategyEndGameWin
    {
        public override void CommitStageClear()
        {
            base.CommitStageClear();
            PlayerStatus.SetCurrentShells(PlayerStatus.GetCurrentShells() + 1, "kMatch3Reward");
        }
    }
}
