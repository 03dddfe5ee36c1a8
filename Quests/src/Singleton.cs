/*
 * Keeps one static instance per component type, set in Awake and cleared in OnDestroy. A later
 * copy logs an error and removes itself: just the component, or the whole GameObject when
 * DestroyGameObject returns true. Initialize and Deinitialize run only for the registered
 * instance. PersistentSingleton also moves the first instance to the scene root and marks it
 * DontDestroyOnLoad, so it survives scene loads.
 */
using UnityEngine;

[DisallowMultipleComponent]
public abstract class BetterSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Reading Instance before any Awake has registered one logs an error and still returns
            // null.
            if (instance == null)
            {
                Debug.LogError("Singleton is being called before Registration. Investigate script execution order");
            }
            return instance;
        }
    }

    protected bool InstanceIsNull
    {
        get
        {
            return instance == null;
        }
    }

    protected virtual bool DestroyGameObject
    {
        get
        {
            return false;
        }
    }

    void Awake()
    {
        Register();
    }

    void OnDestroy()
    {
        // Only the registered instance clears the field, so destroying a rejected duplicate leaves
        // the original in place.
        if (instance == this)
        {
            Deinitialize();
            instance = null;
        }
    }

    protected virtual void Register()
    {
        if (instance == null)
        {
            instance = this as T;
            Initialize();
        }
        else if (instance != this)
        {
            Debug.LogError("Duplicate Singleton '" + GetType().Name + "' is attempting to Register. Removing singleton script from GameObject: '" + gameObject.name + "'");
            if (DestroyGameObject)
            {
                Destroy(gameObject);
            }
            else
            {
                Destroy(this);
            }
        }
    }

    protected virtual void Initialize()
    {
    }

    protected virtual void Deinitialize()
    {
    }
}

public class PersistentSingleton<Ty> : BetterSingleton<Ty> where Ty : MonoBehaviour
{
    protected virtual bool MakeParent
    {
        get
        {
            return true;
        }
    }

    protected override void Register()
    {
        // Only the first instance is detached and kept across loads; a duplicate skips this and is
        // removed by base.Register.
        if (InstanceIsNull)
        {
            if (MakeParent)
            {
                Transform trans = transform;
                Transform parent = trans.root;

                // If we are not already at the root, move the gameobject to the root
                if (trans != parent)
                {
                    // DontDestroyOnLoad works only on root GameObjects, which is why the object is
                    // detached before that call.
                    trans.SetParent(null);
                }
            }

            DontDestroyOnLoad(gameObject);
        }

        base.Register();
    }
}
