using UnityEngine;

/// <summary>
/// A component of which the app has one: instance is the one in the scene, and one is made on a
/// new GameObject when there is none.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance_;

    public static T instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = FindObjectOfType<T>();
            }
            if (instance_ == null)
            {
                instance_ = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance_;
        }
    }
}
