/*
 * Gives a subclass a lazily found instance: the first active object of type T found in the loaded
 * scenes is cached on first access. If none exists, an error is logged and null is returned.
 */
using UnityEngine;

// Singleton化したいスクリプトにこのスクリプトの継承をすれば Singleton化することが出来る
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // The search runs again on each access while the cache is null, including after
                // the cached object has been destroyed.
                instance = (T)FindObjectOfType(typeof(T));

                if (instance == null)
                {
                    Debug.LogError(typeof(T) + "が存在しません");
                }
            }

            return instance;
        }
    }
}
