/*
 * Wraps an ad network identifier string in a value type that converts implicitly to and from
 * string. Equality and hashing go through the wrapped string, so ids can compare directly with raw
 * strings.
 */
using System;

namespace FendaDex.Ads
{
	public struct AdNetworkId
    {

        public AdNetworkId(string id) : this()
        {
         
            Extensions.ThrowIfNullOrEmpty(id, "id");
            Id = id;
        }
        public string Id { get; private set; }

        public static implicit operator string(AdNetworkId id)
        {
            return id.Id;
        }
        /// <summary>
        /// Goes through the constructor, so every string-built id has its argument checked.
        /// </summary>
        public static implicit operator AdNetworkId(string id)
        {
            return new AdNetworkId(id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is AdNetworkId)
                return this == (AdNetworkId)obj;
            
            // Any non-string type becomes null through the as cast and yields false.
            return this.Id.Equals(obj as string);
        }
        public static bool operator ==(AdNetworkId id1, AdNetworkId id2)
        {
            // string.Equals is ordinal and case-sensitive.
            return string.Equals(id1.Id, id2.Id);
        }
        public static bool operator !=(AdNetworkId id1, AdNetworkId id2)
        {
            return !(id1 == id2);
        }
        public override string ToString()
        {
            return this.Id;
        }
    }
}
