/*
 * Progress states of an event stage: locked, active or done.
 */
namespace Valroren.SpecialEvents
{
    public enum StageState
    {
        LOCKED,
        ACTIVE,
        DONE
    }
}
