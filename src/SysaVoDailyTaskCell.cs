/*
 * Draws a daily task row from its task's status and keeps it current. SetTask stores the task,
 * registers this cell as a status observer, and draws it. TaskStatusChanged swaps in the new data
 * and redraws. OnDestroy removes the listeners and the observer. An uncomplete task shows progress
 * and its pending reward. An unreceived task shows progress and a collect-reward area. Any other
 * status shows the countdown text in place of progress.
 */
using System;
using TaskEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 日常日常任务行
/// </summary>
public class SysaVoDailyTaskCell : SysaVoTaskCell, IBaseTaskObserver
{
    [SerializeField]
    private Button m_CellButton;

    [SerializeField]
    private GameObject m_CountDownContainer;
    [SerializeField]
    private Text m_CountDownText;

    [SerializeField]
    private SysaVoTaskAccumulationView m_AccumulationView;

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
    /// Stays null until SetTask runs. RefreshUI and the click handler rely on it being set.
    /// </summary>
    private BaseTask m_Task;

    // Use this for initialization
    void Start()
    {
        // The whole cell and the get button share one handler, so a click in any state forwards
        // the task to the action and leaves the decision to the caller.
        m_CellButton.onClick.AddListener(OnGetRewardClick);
        m_GetRewardButton.onClick.AddListener(OnGetRewardClick);
    }

    private void OnDestroy()
    {
        m_CellButton.onClick.RemoveListener(OnGetRewardClick);
        m_GetRewardButton.onClick.RemoveListener(OnGetRewardClick);

        // The null check covers a cell that was destroyed before SetTask ever ran.
        if (m_Task != null)
        {
            m_Task.RemoveTaskStatusChangedObserver(this);
        }
    }

    public override void SetTask(TaskEvent.BaseTask task, Action<TaskEvent.BaseTask> getRewardAction)
    {
        // The base call sets the flag sprite, the name and the reward action.
        base.SetTask(task, getRewardAction);
        m_Task = task;
        // The cell must be registered before drawing, so later status changes reach
        // TaskStatusChanged.
        m_Task.AddTaskStatusChangedObserver(this);

        RefreshUI();
    }

    private void RefreshUI()
    {
        // Only one of the two reward containers is active in each branch.
        if (m_Task.TaskData.task_statu == TaskCompleteStatu.uncomplete)
        {
            m_CountDownContainer.SetActive(false);
            m_AccumulationView.gameObject.SetActive(true);
            m_AccumulationView.UpdateAccumulationData(m_Task.TaskData);

            m_UncompleteRewardContainer.SetActive(true);
            m_UncompleteRewardText.text = m_Task.TaskData.task_reward.ToString();
            m_UnreceiveRewardContainer.SetActive(false);
        }
        else if (m_Task.TaskData.task_statu == TaskCompleteStatu.unreceived)
        {
            m_CountDownContainer.SetActive(false);
            m_AccumulationView.gameObject.SetActive(true);
            m_AccumulationView.UpdateAccumulationData(m_Task.TaskData);

            m_UncompleteRewardContainer.SetActive(false);
            m_UnreceiveRewardContainer.SetActive(true);
            m_UnreceiveRewardText.text = m_Task.TaskData.task_reward.ToString();
        }
        else
        {
            m_CountDownContainer.SetActive(true);
            // count_down_time is shown exactly as the model provides it, with no formatting.
            m_CountDownText.text = m_Task.TaskData.count_down_time;
            // In the countdown state the progress bar is hidden instead of refreshed.
            m_AccumulationView.gameObject.SetActive(false);

            m_UncompleteRewardContainer.SetActive(true);
            m_UncompleteRewardText.text = m_Task.TaskData.task_reward.ToString();
            m_UnreceiveRewardContainer.SetActive(false);
        }
    }

    void OnGetRewardClick()
    {
        // Nothing happens if SetTask was given a null action.
        if (m_GetRewardAction != null)
        {
            m_GetRewardAction.Invoke(m_Task);
        }
    }

    public void TaskStatusChanged(TaskModel newTaskModel)
    {
        // The new model replaces the task's data before the redraw, so RefreshUI reads the updated
        // status.
        m_Task.TaskData = newTaskModel;
        RefreshUI();
    }
}
