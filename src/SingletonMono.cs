using UnityEngine;

/// <summary>
/// One instance of T per scene, reached through I. An added component becomes the instance in its
/// Awake; a derived class with its own Awake hides this one, so I also looks for an existing
/// component before it creates one on a new GameObject named after T.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : SingletonMono<T>
{
    private static T m_Instance;

    public static T I
    {
        get
        {
            if (!IsValid())
            {
                m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return m_Instance;
        }
    }

    /// <summary>True when an instance exists; it is found in the scene if none has been set yet.</summary>
    public static bool IsValid()
    {
        if (m_Instance == null)
        {
            m_Instance = FindObjectOfType<T>();
        }
        return m_Instance != null;
    }

    protected virtual void Awake()
    {
        m_Instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
}
