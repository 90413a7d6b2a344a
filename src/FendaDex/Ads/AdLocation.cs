/*
 * Identifies a place in the game where an ad can appear. Two locations are equal when their names
 * are equal by ordinal comparison, so a location can serve as a dictionary key and can be matched
 * against a fixed name.
 */
namespace FendaDex.Ads
{
	public struct AdLocation
	{
		public static readonly AdLocation Default = new AdLocation("defaultScreen");

		public string Name { get; private set; }

		public AdLocation(string name) : this()
		{
			Extensions.ThrowIfNullOrEmpty(name, "name");
			Name = name;
		}

		public override int GetHashCode()
		{
			// A default-constructed value has a null Name. Its hash is the hash of the empty
			// string.
			return string.IsNullOrEmpty(Name) ? string.Empty.GetHashCode() : Name.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is AdLocation))
			{
				return false;
			}

			AdLocation other = (AdLocation)obj;
			return this == other;
		}

		public static bool operator ==(AdLocation key1, AdLocation key2)
		{
			return string.Equals(key1.Name, key2.Name);
		}

		public static bool operator !=(AdLocation key1, AdLocation key2)
		{
			return !(key1 == key2);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
