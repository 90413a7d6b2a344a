namespace UnityTest
{
    /// <summary>
    /// A comparer that succeeds when both booleans are equal.
    /// </summary>
    public class BoolComparer : ComparerBaseGeneric<bool>
    {
        protected override bool Compare(bool a, bool b)
        {
            return a == b;
        }
    }
}
