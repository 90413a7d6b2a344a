using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;
using Xunit.Abstractions;

// The engine stand-in is one world per process: tests take turns in it, one class after another in name order.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.ByName", "Tests")]

namespace Tests
{
    static class TestWorld
    {
        // Each test run gets a fresh persistent-data folder, set before any game code reads it.
        [ModuleInitializer]
        internal static void SetPersistentDataPath()
        {
            UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        }
    }

    // The shared game makes the order of the tests matter: it is kept the same on every run.
    public class ByName : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
        }
    }
}
