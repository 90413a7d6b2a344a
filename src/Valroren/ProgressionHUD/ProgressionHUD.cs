// The namespace Match3ScreenFlowController imports for the progression HUD; it holds no type of
// its own in this code.
namespace Valroren.ProgressionHUD
{
}
