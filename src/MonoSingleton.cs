using UnityEngine;

/// <summary>
/// Inherit from this base class to create a singleton.
/// e.g. public class MyClassName : MonoSingleton<MyClassName> {}
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour 
	where T : MonoSingleton<T>
{
    private static T m_Instance = null;

    protected MonoSingleton() {}

    /// <summary>
    /// Access singleton instance through this propriety.
    /// </summary>
    public static T Instance {
        get {
            // Finds an active instance in the scene, or else creates a GameObject named after T
            // with a T component. Init runs each time the reference is set here.
            if (m_Instance == null) {
                m_Instance = FindObjectOfType(typeof (T)) as T;
				
				// no object in scene
                if ( m_Instance == null ) {
                    m_Instance = new GameObject(typeof (T).ToString(), typeof (T)).GetComponent<T>();
                    if (m_Instance == null) {
                        Logger.Error.Log(typeof(T), "Problem during the creation of " + typeof (T).ToString()); // never happens
                    } 
                }

                m_Instance.Init();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Checks without finding or creating an instance.
    /// </summary>
    public static bool Exists
    {
        get { return m_Instance != null; }
    }

    public virtual void Init()
    {
        
    }

    protected virtual void OnDestroying()
    {
        
    }

    protected void OnDestroy() 
    {
        OnDestroying();
        // The next Instance access searches or creates again and runs Init again.
        m_Instance = null;
    }

}
