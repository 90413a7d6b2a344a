/*
 * Callback delegate that receives an authentication result.
 */
namespace FendaDex
{
    public delegate void ITPAuthResult(Auth.TPAuthResult tpAuthResult);
}
