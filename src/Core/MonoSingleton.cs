using UnityEngine;

/// <summary>
/// Single component instance: the object named after T is found, or created with T added. A
/// destroyed instance compares equal to null, so the next access makes a new one.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject holder = GameObject.Find(typeof(T).Name);
                s_Instance = holder != null ? holder.GetComponent<T>() : null;
                if (s_Instance == null)
                {
                    s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return s_Instance;
        }
    }
}
