using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is one world per process: tests take turns in it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
}
