/*
 * Validation outcome passed to analytics; valid comes from the verifier's response.
 */
namespace FendaDex.Shop.Internal
{
    class IAPState
    {
        public bool valid;
        public string error;
    }
}
