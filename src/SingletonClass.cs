/*
 * Provides one lazily created component of type T per closed generic type, stored on a shared
 * container GameObject. The first read of Instance finds the container by name or creates it, then
 * takes any T on the container or its children, and adds a T if none is there. Later reads return
 * the cached static until that instance is destroyed. Static fields belong to each closed type, so
 * every T keeps its own instance and its own cached container reference.
 */
using UnityEngine;

public class SingletonClass<T> : MonoBehaviour where T : MonoBehaviour
{
    //=================================================================================================//
    // CONSTANTS                                                                                       //
    //=================================================================================================//
    private const string m_kSingletonGOName = "SingletonContainer";
	
	//=================================================================================================//
	// PROPERTIES                                                                                      //
	//=================================================================================================//
	public static T Instance
    {
        get
        {    
            // Unity's overloaded null check treats a destroyed instance as null, so the lookup
            // runs again after destruction.
            if (instance == null)
            {
                if (m_Container == null)
                {
                    m_Container = GameObject.Find(m_kSingletonGOName);
                    if(m_Container == null)
                    {
                        m_Container = new GameObject(m_kSingletonGOName);
                        // HideAndDontSave hides the new container from the hierarchy, keeps it out
                        // of saves, and keeps it from being destroyed when a new scene loads.
                        m_Container.hideFlags = HideFlags.HideAndDontSave;
                    }
                }

                // This search also checks the container itself, not only its children.
                instance = m_Container.GetComponentInChildren<T>();
                if (instance == null)
                {
                    // AddComponent places the new T directly on the container, so the next lookup
                    // finds it there.
                    instance = m_Container.AddComponent<T>();
			    }
            }
            return instance;
        }
    }
    
    //=================================================================================================//
    // MEMBERS                                                                                         //
    //=================================================================================================//
    protected static T instance = null;
    protected static GameObject m_Container = null;
}
