using UnityEngine;

// Scene singleton, reached as Singleton<T>.Instance (or T.Instance from a subclass). The first
// instance to Awake registers; a subclass whose own Awake hides this one, or any other
// MonoBehaviour type, is found among the loaded objects on first use instead.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a reloaded scene's copy is found.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
    }
}
