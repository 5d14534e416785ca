/*
 * Stage list item that adds a progress bar whose width is the finished share of the item's own
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

public class SysaVoStageSelectionItem : LetMeOutStageSelectionItem {
    [SerializeField] RectTransform m_Progress;

    private float m_ItemWidth;

    void CalculateItemWidth() {
        m_ItemWidth = GetComponent<RectTransform>().sizeDelta.x;
    }

    public override void RenderStageItem(int chapter, int stageIndex, GameCompleteState state, int currentProgess, int stageTotalGame = 240) {
        base.RenderStageItem(chapter, stageIndex, state, currentProgess, stageTotalGame);
        RenderProgressUI(currentProgess, stageTotalGame);
    }

    void RenderProgressUI(int currentProgess, int stageTotalGame) {
        if (stageTotalGame <= 0) return;        
        // The width is read on the first render, and again on each render while it is still zero.
        // Example: an item 300 wide with 60 of 240 games finished gets a bar 75 wide; a total of
        // zero or less leaves the bar as it is.
        if (m_ItemWidth <= 0f) CalculateItemWidth();
            
        var percent = currentProgess * 1.0f / stageTotalGame;
        var targetWidth = m_ItemWidth * percent;

        m_Progress.sizeDelta = new Vector2(targetWidth, m_Progress.sizeDelta.y);
    }
}
