/*
 * Kinds of load criteria, used as keys of the load-denied analytics result map.
 */
namespace FendaDex.Ads
{
    public enum LoadCriterionType
    {
        GameCriteria,
        Cap
    }
}
