// Stand-in for Unity's engine: ScriptableObject, a data asset (loaded here from src/Resources JSON).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }
}
