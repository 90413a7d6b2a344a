// Stand-in replacement for the JsonFx library: the writer settings, carrying the resolver (written from the game's calls).
using System;

namespace JsonFx.Serialization
{
    public class DataWriterSettings
    {
        public DataWriterSettings(IResolverStrategy resolverStrategy)
        {
            if (resolverStrategy == null)
            {
                throw new ArgumentNullException(nameof(resolverStrategy));
            }

            ResolverStrategy = resolverStrategy;
        }

        public IResolverStrategy ResolverStrategy { get; private set; }
    }
}
