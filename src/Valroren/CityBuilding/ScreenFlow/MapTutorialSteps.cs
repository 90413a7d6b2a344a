/*
 * Tutorial progress stages for the map screen.
 */
namespace Valroren.CityBuilding.ScreenFlow
{
    public enum MapTutorialSteps
    {
        DEFAULT,
        PRE,
        AFTER,
        FINISHED
    }
}
