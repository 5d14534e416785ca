/// <summary>
/// Lazy single instance of a plain class, reached as Singleton&lt;T&gt;.Instance or, through a
/// subclass, as T.Instance.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new T();
            }
            return s_Instance;
        }
    }
}
