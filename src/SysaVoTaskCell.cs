using System;
using TaskEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base row: shows the task's flag and name and keeps the collect callback.
/// </summary>
public class SysaVoTaskCell : MonoBehaviour
{
    [SerializeField]
    private Image m_TaskFlag;
    [SerializeField]
    private Text m_TaskName;

    protected Action<BaseTask> m_GetRewardAction;

    public virtual void SetTask(BaseTask task, Action<BaseTask> getRewardAction)
    {
        // The flag sprite is looked up by name in the "SysaVoUI" atlas.
        m_TaskFlag.sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load(task.TaskData.task_flag, "SysaVoUI");
        m_TaskName.text = task.TaskData.task_name;
        m_GetRewardAction = getRewardAction;
    }
}
