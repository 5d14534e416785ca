using UnityEngine;

/// <summary>
/// Loads assets from Resources: view prefabs from Prefabs/Views/, sprites by name, other assets by
/// path.
/// </summary>
public static class AssetUtils
{
    private const string sViewPrefabFolder = "Prefabs/Views/";

    /// <summary>
    /// The view prefab (not an instance). The flag is passed as true by every caller and changes
    /// nothing here.
    /// </summary>
    public static GameObject GetPrefabView(string viewName, bool cached)
    {
        return Resources.Load<GameObject>(sViewPrefabFolder + viewName);
    }

    /// <summary>
    /// The view prefab (not an instance). Callers pass null and true, which change nothing here.
    /// </summary>
    public static GameObject GetView(string viewName, string bundleName, bool cached)
    {
        return Resources.Load<GameObject>(sViewPrefabFolder + viewName);
    }

    public static Sprite GetSprite(string spriteName)
    {
        return Resources.Load<Sprite>(spriteName);
    }

    public static T Get<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
