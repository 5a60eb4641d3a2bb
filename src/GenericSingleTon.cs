using UnityEngine;

/// <summary>
/// Base of a scene singleton: the first instance is Inst and a later duplicate destroys itself. It
/// does not keep its object across scene loads.
/// </summary>
public class GenericSingleTon<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Inst { get; private set; }

    protected virtual void Awake()
    {
        if (Inst == null)
        {
            Inst = this as T;
        }
        else if (Inst != this)
        {
            Destroy(gameObject);
        }
    }
}
