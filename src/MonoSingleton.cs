using UnityEngine;

/// <summary>
/// Base of a scene singleton: Awake sets instance, then runs InternalInit. instance stays null
/// while no such object exists; nothing creates one on demand.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance { get; private set; }

    private void Awake()
    {
        instance = this as T;
        InternalInit();
    }

    /// <summary>
    /// Clears instance only when it is this object, so a newer one is kept.
    /// </summary>
    private void OnDestroy()
    {
        InternalOnDestroy();
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    protected virtual void InternalInit()
    {
    }

    protected virtual void InternalOnDestroy()
    {
    }
}
