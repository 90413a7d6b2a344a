/*
 * Canvas layers a screen can be placed on.
 */
namespace Valroren.ScreenFlow
{
    public enum CanvasLayer
    {
        DEFAULT,
        POPUP,
        OVERLAY
    }
}
