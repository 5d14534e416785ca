/*
 * A UI row for one task: it subscribes to that task's status changes, rewrites every text on each
 * change, and its collect button asks the dispatcher to collect by the task's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskEventInfoCell : MonoBehaviour, TaskEvent.IBaseTaskObserver
{
    [SerializeField]
    private Text m_TypeText;
    [SerializeField]
    private Text m_IdText;
    [SerializeField]
    private Text m_RewardText;
    [SerializeField]
    private Text m_ProgressText;
    [SerializeField]
    private Text m_CountDownText;
    [SerializeField]
    private Text m_StatuText;
    [SerializeField]
    private Button m_CollectButton;
    
    private TaskEvent.BaseTask m_Task;

    void Start()
    {
        m_CollectButton.onClick.AddListener(OnCollectClick);
    }
    
    void OnDestroy()
    {
        m_CollectButton.onClick.RemoveListener(OnCollectClick);
        // Relies on SetTaskEvent having run before the object is destroyed, since m_Task is
        // assigned only there.
        m_Task.RemoveTaskStatusChangedObserver(this);
    }
    
    public void SetTaskEvent(TaskEvent.BaseTask task)
    {
        m_Task = task;
        m_Task.AddTaskStatusChangedObserver(this);
        
        RefreshUI();
    }
    
    public void TaskStatusChanged(TaskEvent.TaskModel model)
    {
        // The received model replaces the task's data before the redraw.
        m_Task.TaskData = model;
        RefreshUI();
    }

    private void RefreshUI()
    {
        m_TypeText.text = m_Task.TaskData.task_type.ToString();
        m_IdText.text = m_Task.TaskData.task_id;
        m_RewardText.text = "reward: " + m_Task.TaskData.task_reward.ToString();
        // For example, a login reward waiting to be collected shows "1/1".
        m_ProgressText.text = m_Task.TaskData.did_complete_count.ToString() + "/" + m_Task.TaskData.max_complete_count.ToString();
        m_CountDownText.text = m_Task.TaskData.count_down_time;
        m_StatuText.text = m_Task.TaskData.task_statu.ToString();
    }

    private void OnSetTaskCompleteClick()
    {
        TaskEvent.TaskEventDispatcher.SetTaskComplete(m_Task.TaskData.task_id);
    }
    
    private void OnCollectClick()
    {
        TaskEvent.TaskEventDispatcher.CollectReward(m_Task.TaskData.task_id);
    }
}
