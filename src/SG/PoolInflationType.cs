/*
 * Choice between growing a pool by increments or by doubling it.
 */
namespace SG
{
    public enum PoolInflationType
    {
        INCREMENT,
        DOUBLE
    }
}
