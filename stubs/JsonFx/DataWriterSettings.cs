// Stand-in replacement for the JsonFx library: the writer settings, carrying the resolver (written from the game's calls).
namespace JsonFx.Serialization
{
    public class DataWriterSettings
    {
        public DataWriterSettings(IResolverStrategy resolverStrategy)
        {
            ResolverStrategy = resolverStrategy;
        }

        public IResolverStrategy ResolverStrategy { get; private set; }
    }
}
