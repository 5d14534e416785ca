/*
 * Draws a permanent task row in three states. An uncomplete task shows progress and its pending
 * reward. An unreceived task shows progress and the collect-reward area. Any other status hides
 * progress and both reward areas and shows the finish text and flag. The lifecycle matches the
 * other task cells: SetTask registers the observer and draws, TaskStatusChanged redraws, and
 * OnDestroy unregisters.
 */
using System;
using TaskEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 永久任务行
/// </summary>
public class SysaVoPermanetTaskCell : SysaVoTaskCell, IBaseTaskObserver
{
    [SerializeField]
    private Button m_CellButton;
    [SerializeField]
    private SysaVoTaskAccumulationView m_AccumulationView;
    [SerializeField]
    private Text m_TaskFinishText;
    [SerializeField]
    private GameObject m_TaskFinishFlag;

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
    /// Null until SetTask; OnDestroy guards against that.
    /// </summary>
    private BaseTask m_Task;

    // Use this for initialization
    void Start()
    {
        // A click anywhere on the cell, or on the get button, sends the task to the reward action.
        m_CellButton.onClick.AddListener(OnGetRewardClick);
        m_GetRewardButton.onClick.AddListener(OnGetRewardClick);
    }

    private void OnDestroy()
    {
        m_CellButton.onClick.RemoveListener(OnGetRewardClick);
        m_GetRewardButton.onClick.RemoveListener(OnGetRewardClick);

        // Skips unregistering when no task was ever assigned.
        if (m_Task != null)
        {
            m_Task.RemoveTaskStatusChangedObserver(this);
        }
    }

    public override void SetTask(TaskEvent.BaseTask task, Action<TaskEvent.BaseTask> getRewardAction)
    {
        base.SetTask(task, getRewardAction);
        m_Task = task;
        // Must run before RefreshUI so that later status changes reach this cell.
        m_Task.AddTaskStatusChangedObserver(this);

        RefreshUI();
    }

    private void RefreshUI()
    {
        // Each branch sets the progress view, both reward containers, and the finish text and
        // flag, so no state leaves an earlier one showing.
        if (m_Task.TaskData.task_statu == TaskCompleteStatu.uncomplete)
        {
            m_AccumulationView.gameObject.SetActive(true);
            m_AccumulationView.UpdateAccumulationData(m_Task.TaskData);

            m_UncompleteRewardContainer.SetActive(true);
            m_UncompleteRewardText.text = m_Task.TaskData.task_reward.ToString();
            m_UnreceiveRewardContainer.SetActive(false);

            m_TaskFinishText.gameObject.SetActive(false);
            m_TaskFinishFlag.SetActive(false);
        }
        else if (m_Task.TaskData.task_statu == TaskCompleteStatu.unreceived)
        {
            m_AccumulationView.gameObject.SetActive(true);
            m_AccumulationView.UpdateAccumulationData(m_Task.TaskData);

            m_UncompleteRewardContainer.SetActive(false);
            m_UnreceiveRewardContainer.SetActive(true);
            m_UnreceiveRewardText.text = m_Task.TaskData.task_reward.ToString();

            m_TaskFinishText.gameObject.SetActive(false);
            m_TaskFinishFlag.SetActive(false);
        }
        else //completed
        {
            // Both reward containers are off, so only the finish text and flag remain visible.
            m_AccumulationView.gameObject.SetActive(false);
            m_UncompleteRewardContainer.SetActive(false);
            m_UnreceiveRewardContainer.SetActive(false);

            m_TaskFinishText.gameObject.SetActive(true);
            m_TaskFinishFlag.SetActive(true);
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
        // The model is replaced before redrawing so the new status picks the branch.
        m_Task.TaskData = newTaskModel;
        RefreshUI();
    }
}
