/*
 * Fills a progress row from a task model. It swaps the max count into the "<condition>"
 * placeholder, caps the done count at the max, and sizes the bar in proportion to it.
 */
using TaskEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 带进度条任务行
/// </summary>
public class SysaVoTaskAccumulationView : MonoBehaviour
{
    [SerializeField]
    private Text m_ConditionText;

    /// <summary>
    /// 进度条
    /// </summary>
    [SerializeField]
    private RectTransform m_ProgressBg;
    [SerializeField]
    private RectTransform m_Progress;
    [SerializeField]
    private Text m_ProgressText;

    public void UpdateAccumulationData(TaskModel model)
    {
        // With max_complete_count 5, every "<condition>" in progress_remind becomes "5".
        m_ConditionText.text = model.progress_remind.Replace("<condition>", model.max_complete_count.ToString());

        // The count is capped at the max: 7 done of 5 shows as 5, so the bar never grows past its
        // background.
        int finishCount = model.did_complete_count <= model.max_complete_count ? model.did_complete_count : model.max_complete_count;
        m_ProgressText.text = finishCount + "/" + model.max_complete_count;
        // Width is the background width times finishCount over max. With a 300-wide background and
        // 2 of 5 done, the bar is 120 wide, and its height matches the background.
        m_Progress.sizeDelta = new Vector2(m_ProgressBg.sizeDelta.x * finishCount / model.max_complete_count, m_ProgressBg.sizeDelta.y);
    }
}
