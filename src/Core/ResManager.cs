using UnityEngine;

/// <summary>
/// Sprites by name from Resources (blank placeholders here).
/// </summary>
public class ResManager
{
    private static ResManager s_Instance;

    public static ResManager Get
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ResManager();
            }
            return s_Instance;
        }
    }

    public Sprite GetSpriteByName(string spriteName)
    {
        return Resources.Load<Sprite>(spriteName);
    }
}
