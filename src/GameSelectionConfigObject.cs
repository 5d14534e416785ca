/*
 * Holds the visual assets and colours for the chapter, stage and game selection screens as one
 * ScriptableObject asset. The attribute lets an instance be created from the editor's Assets menu.
 * The per-index sprite arrays are read through small accessors that share one lookup. That lookup
 * copes with missing or short arrays, so a config with fewer sprites than chapters or stages still
 * returns an image.
 */
using UnityEngine;

[CreateAssetMenu]
public class GameSelectionConfigObject : ScriptableObject {

    /// <summary>
    /// Header only groups the fields in the Inspector and has no effect at runtime.
    /// </summary>
    [Header("Chapter")]
    public Sprite NextChapterButtonSprite;
    public Sprite PreviousChapterButtonSprite;

    public GameObject ChapterSelectionViewBg;
    public Sprite ChapterSelectionViewBackBttonSprite;
    public Sprite ChapterSelectionViewBackBttonPressedSprite;

    /// <summary>
    /// Indexed by chapter through ChapterBadge, and falls back to the first badge when the array is
    /// shorter than the chapter count.
    /// </summary>
    public Sprite[] ChapterBadges;

    [Header("Stage")]
    //stage状态图标
    public Sprite StageItemStatePlayedIcon;
    public Sprite StageItemStateFuturePlayIcon;

    public Sprite StageSelectionItemStageProgressIcon;

    /// <summary>
    /// These per-stage arrays are read by stage index through the accessor methods below, with the
    /// same first-entry fallback for indexes past the end.
    /// </summary>
    public Sprite[] StageSelectionItemUnLockBttonPressedSprites;
    public Sprite[] StageSelectionItemLockBttonPressedSprites;
    public Sprite[] StageSelectionItemBttonUnLockSprites;
    public Sprite[] StageSelectionItemBttonLockSprites;

    public Sprite[] StageSelectionItemBttonUnLockShadowSprites;
    public Sprite[] StageSelectionItemBttonLockShadowSprites;

    [Header("GameView")]
    //gameitem状态图标
    public Sprite GameSelectionItemPlayedPressedSprite;
    public Sprite GameSelectionItemPlayingPressedSprite;
    public Sprite GameSelectionItemFuturePressedSprite;

    //gameitem状态图标
    public Sprite GameSelectionItemPlayedNormalSprite;
    public Sprite GameSelectionItemPlayingNormalSprite;
    public Sprite GameSelectionItemFutureNormalSprite;

    public Sprite GameSelectionItemPlayedShadowSprite;
    public Sprite GameSelectionItemPlayingShadowSprite;
    public Sprite GameSelectionItemFutureShadowSprite;

    public Color GameSelectionItemPlayedNumberColor;
    public Color GameSelectionItemPlayingNumberColor;
    public Color GameSelectionItemFuturePlayNumberColor;

  



    [Header("Other Config")]
    

    public Sprite CoinIconBackgroundSprite;

    public Sprite ChapterBadge(int chapterIndex){
        return GetSpriteAtIndex(chapterIndex, ChapterBadges);
    }

     public Sprite StageSelectionItemUnLockBttonPressedSprite(int stageIndex){
        return GetSpriteAtIndex(stageIndex, StageSelectionItemUnLockBttonPressedSprites);
    }

    public Sprite StageSelectionItemLockBttonPressedSprite(int stageIndex){
        return GetSpriteAtIndex(stageIndex, StageSelectionItemLockBttonPressedSprites);
    }

    public Sprite StageSelectionItemBttonUnLockSprite(int stageIndex){
        return GetSpriteAtIndex(stageIndex, StageSelectionItemBttonUnLockSprites);
    }

    public Sprite StageSelectionItemBttonLockSprite(int stageIndex){
        return GetSpriteAtIndex(stageIndex, StageSelectionItemBttonLockSprites);
    }

    public Sprite StageSelectionItemBttonUnLockShadowSprite(int stageIndex){
        return GetSpriteAtIndex(stageIndex, StageSelectionItemBttonUnLockShadowSprites);
    }

    public Sprite StageSelectionItemBttonLockShadowSprite(int stageIndex){
        return GetSpriteAtIndex(stageIndex, StageSelectionItemBttonLockShadowSprites);
    }
    
    /// <summary>
    /// A null or empty array gives null. An index inside the array gives that entry, and an index
    /// past the end gives entry 0. Example: with 3 sprites, index 1 gives sprites[1] and index 5
    /// gives sprites[0]. The index must not be negative, because a negative value passes the first
    /// test and indexes the array directly.
    /// </summary>
    Sprite GetSpriteAtIndex(int index, Sprite[] sprites){
        if(sprites == null){
            return null;
        }
        if(index < sprites.Length){
            return sprites[index];
        }else if(sprites.Length == 0){
            return null;
        }else if(index >= sprites.Length){
            return sprites[0];
        }
        return null;
    }
}
