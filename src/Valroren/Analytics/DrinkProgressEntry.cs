/*
 * Holds a current and an initial distance as two doubles, with no behaviour.
 */
using Match3;

namespace Valroren.Analytics
{
    public class DrinkProgressEntry
    {
        public double CurrentDistance;
        public double InitialDistance;
    }
}
