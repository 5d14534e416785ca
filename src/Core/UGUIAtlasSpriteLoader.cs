using UnityEngine;

/// <summary>
/// Sprites by name from an atlas, loaded from Resources/Atlas/&lt;atlas&gt;/&lt;sprite&gt;.
/// </summary>
public class UGUIAtlasSpriteLoader : Singleton<UGUIAtlasSpriteLoader>
{
    public Sprite Load(string spriteName, string atlasName)
    {
        return Resources.Load<Sprite>("Atlas/" + atlasName + "/" + spriteName);
    }
}
