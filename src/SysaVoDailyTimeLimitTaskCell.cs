/*
 * Draws a daily time-limited task row. It has two looks: an uncomplete task shows the countdown
 * and the pending reward, and any other status shows the collect-reward area. SetTask registers
 * the cell as a status observer and draws it, TaskStatusChanged redraws with new data, and
 * OnDestroy removes the listeners and the observer. The cell and the get button both send the task
 * to the shared reward action.
 */
using System;
using TaskEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 日常过关行
/// </summary>
public class SysaVoDailyTimeLimitTaskCell : SysaVoTaskCell, IBaseTaskObserver
{
    [SerializeField]
    private Button m_CellButton;

    [SerializeField]
    private GameObject m_CountDownContainer;
    [SerializeField]
    private Text m_CountDownTime;

    [SerializeField]
    private GameObject m_UncompleteRewardContainer;
    [SerializeField]
    private Text m_UncompleteRewardText;

    [SerializeField]
    private GameObject m_UnreceiveRewardContainer;
    [SerializeField]
    private Button m_GetRewardButton;
    [SerializeField]
    private Text m_UnreceiveRewardText;

    /// <summary>
    /// Null until SetTask, which is why OnDestroy checks it.
    /// </summary>
    private BaseTask m_Task;

    // Use this for initialization
    void Start()
    {
        // Both buttons call the same handler, whatever the task's status.
        m_CellButton.onClick.AddListener(OnGetRewardClick);
        m_GetRewardButton.onClick.AddListener(OnGetRewardClick);
    }

    private void OnDestroy()
    {
        m_CellButton.onClick.RemoveListener(OnGetRewardClick);
        m_GetRewardButton.onClick.RemoveListener(OnGetRewardClick);

        // Covers a cell destroyed before any task was assigned.
        if (m_Task != null)
        {
            m_Task.RemoveTaskStatusChangedObserver(this);
        }
    }

    public override void SetTask(TaskEvent.BaseTask task, Action<TaskEvent.BaseTask> getRewardAction)
    {
        base.SetTask(task, getRewardAction);
        m_Task = task;
        // Registering here lets TaskStatusChanged redraw the cell when the status moves on.
        m_Task.AddTaskStatusChangedObserver(this);

        RefreshUI();
    }

    private void RefreshUI()
    {
        // There is no progress bar here; status alone picks between the two layouts.
        if (m_Task.TaskData.task_statu == TaskCompleteStatu.uncomplete)
        {
            m_CountDownContainer.SetActive(true);
            m_CountDownTime.text = m_Task.TaskData.count_down_time;
            m_UnreceiveRewardContainer.SetActive(false);
            m_UncompleteRewardContainer.SetActive(true);
            m_UncompleteRewardText.text = m_Task.TaskData.task_reward.ToString();
        }
        else
        {
            // Every status other than uncomplete lands here, so an unreceived task and a finished
            // task look the same.
            m_CountDownContainer.SetActive(false);
            m_UnreceiveRewardContainer.SetActive(true);
            m_UncompleteRewardContainer.SetActive(false);
            m_UnreceiveRewardText.text = m_Task.TaskData.task_reward.ToString();
        }
    }

    void OnGetRewardClick()
    {
        if (m_GetRewardAction != null)
        {
            m_GetRewardAction.Invoke(m_Task);
        }
    }

    public void TaskStatusChanged(TaskModel newTaskModel)
    {
        // The task's data is overwritten first, so RefreshUI sees the new status.
        m_Task.TaskData = newTaskModel;
        RefreshUI();
    }
}
