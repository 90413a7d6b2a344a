using UnityEngine;

/// <summary>
/// One component of type T reached through Instance (or instance): found among the live objects,
/// or created on a new GameObject named after the type. It does not outlive a scene load unless
/// the subclass calls DontDestroyOnLoad (PlayerStatus does); the reloaded scene's copy takes its
/// place in Awake, so a relaunch through SceneManager.LoadScene(0) runs ValrorenInitialization again.
/// </summary>
public abstract class TPSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            // Unity's null: a destroyed instance counts as missing and is replaced.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            if (_instance == null)
            {
                // AddComponent runs Awake at once, which registers the new component.
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return _instance;
        }
    }

    public static T instance
    {
        get
        {
            return Instance;
        }
    }

    /// <summary>
    /// The newest component wins: a live older one is left alone but is no longer the instance.
    /// </summary>
    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Debug.LogWarning(string.Format("[TPSingleton<{0}>] A second instance replaces the live one.", typeof(T).Name));
        }

        _instance = this as T;
    }
}
