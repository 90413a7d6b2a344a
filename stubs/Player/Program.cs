// The host's part: a console program playing Unity's player for the game.
// It is filled in as the start path comes into the build.
namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            UnityEngine.Debug.LogError("The start path is not built yet");
            return 1;
        }
    }
}
