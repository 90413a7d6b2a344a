/*
 * Wraps a placement string as a value-type key; equality and hashing depend on Placement alone, so
 * two keys built from the same string match in dictionaries.
 */
namespace FendaDex.Ads
{
    public struct AdContextKey
    {
        public static readonly AdContextKey DefaultContext = new AdContextKey(null);

        public AdContextKey(string scene) : this()
        {
            Placement = scene;
        }

        public string Placement { get; private set; }

        /// <summary>
        /// Null and empty placements share the empty string's hash; they still compare unequal,
        /// which is allowed because only equal keys must hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return string.IsNullOrEmpty(Placement) ? string.Empty.GetHashCode() : Placement.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is AdContextKey))
            {
                return false;
            }

            AdContextKey other = (AdContextKey)obj;
            return this == other;
        }

        public static bool operator ==(AdContextKey key1, AdContextKey key2)
        {
            return string.Equals(key1.Placement, key2.Placement);
        }

        public static bool operator !=(AdContextKey key1, AdContextKey key2)
        {
            return !(key1 == key2);
        }
    }
}
