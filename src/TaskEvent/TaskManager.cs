/*
 * TaskLocalDataModel rows, stored in a TaskLocalDataModelList asset, configure the tasks.
 * TaskManager builds them once in InitTasks: it loads the app-specific list (falling back to a
 * shared one), applies reward amounts from remote config, creates each task by class name through
 * reflection, registers itself as completion and status observer, and starts a one-second timer.
 * It keeps a single "any reward waiting" flag, raises an action when the flag flips, and logs
 * completion analytics once per task, date and window.
 */
using System;
using System.Collections.Generic;
using TaskEvent;
using UnityEngine;

[Serializable]
public class TaskLocalDataModel
{
    public string task_id;
    public string task_name;
    public string task_condition;
    public string task_reward;
	/// <summary>
	/// Names a class in the TaskEvent namespace that InitTasks creates for this row.
	/// </summary>
	public string task_point_class;
    public string task_time;
    public string task_flag;
    public string progress_remind;
}

[CreateAssetMenu]
public class TaskLocalDataModelList : ScriptableObject
{
    public List<TaskLocalDataModel> TaskModelList;
}

namespace TaskEvent
{
    public class TaskManager :MonoSingleton<TaskManager>, IBaseTaskObserver, ITaskComplete
    {
        /// <summary>
        /// Invoked only when TaskCompletion changes value, not on every status update.
        /// </summary>
        public Action<bool> TaskCompletionChangedAction;
        public bool TaskCompletion;

        public List<BaseTask> TaskList;

        private TaskLocalDataModelList m_DataList;
        private TimeUpdateEventTrigger m_TaskTimeUpdateTrigger;
        /// <summary>
        /// Keeps the last logged completion for each task id so that repeated reports are not
        /// logged again.
        /// </summary>
        private Dictionary<string, TaskChangedModel> m_LoggedTaskDic;
        
        void Awake()
        {
            // InitTasks relies on these collections, so Awake must run before it.
            m_LoggedTaskDic = new Dictionary<string, TaskChangedModel>();
            TaskList = new List<BaseTask>();
        }

        /// <summary>
        /// Inits the tasks, this function could only call once, after login.
        /// </summary>
        public void InitTasks()
        {
            ConfigTaskData();
            // This must come before the loop so ParseData sees the remote rewards; it changes the
            // loaded asset rows in place.
            SetTaskRewardFromRemote();
            
            foreach( var localData in m_DataList.TaskModelList )
            {
                // A name that does not resolve, or a type that is not a BaseTask, is skipped
                // without error.
                var taskClassType = Type.GetType("TaskEvent." + localData.task_point_class);
                
                if( taskClassType != null )
                {
                    var task = Activator.CreateInstance(taskClassType) as BaseTask;
                    if( task != null )
                    {
                        // ParseData runs before the observers are attached, so its own
                        // notifications do not reach this manager; the call after the loop sets
                        // the initial flag.
                        task.ParseData(localData);
                        
                        task.TaskCompleteObserver = this;
                        task.AddTaskStatusChangedObserver(this);
                        
                        TaskList.Add(task);
                    }
                }
            }
            
            StartTimeUpdateTrigger();
            
            // The argument is ignored; the flag is always recomputed from all tasks.
            TaskStatusChanged(null);
        }

        private void ConfigTaskData()
        {
            var filename = "TaskEventData/" + GameSetup.AppName + "TaskLocalDataList";
            m_DataList = AssetUtils.Get<TaskLocalDataModelList>(filename);
            if( m_DataList == null )
            {
                m_DataList = AssetUtils.Get<TaskLocalDataModelList>("TaskLocalDataList");
            }
            
        }

        private void SetTaskRewardFromRemote()
        {
            // Remote task_name is matched against local task_id, and only the first matching row
            // is updated.
            var config = Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.bonus_config;
            
            if( config.task_reward_list != null )
            {
                foreach( var task in config.task_reward_list )
                {
                    foreach( var model in m_DataList.TaskModelList )
                    {
                        if( model.task_id == task.task_name )
                        {
                            model.task_reward = task.coins_reward;
                            break;
                        }
                    }
                }
            }
        }
        
        private void StartTimeUpdateTrigger()
        {
            if( m_TaskTimeUpdateTrigger == null )
            {
                // Added only once, so a second start does not create another timer.
                m_TaskTimeUpdateTrigger = gameObject.AddComponent<TimeUpdateEventTrigger>();
                m_TaskTimeUpdateTrigger.StartTimeUpdate(1f);
            }
        }
        
        public void TaskStatusChanged(TaskModel newTaskModel)
        {
            var taskCompletion = false;
            for(int i=0; i<TaskList.Count; i++ )
            {
                var task = TaskList[i];
                if( task.TaskData.task_statu == TaskCompleteStatu.unreceived )
                {
                    taskCompletion = true;
                    break;
                }
            }
        
            if( taskCompletion != TaskCompletion )
            {
                TaskCompletion = taskCompletion;
                if( TaskCompletionChangedAction != null )
                {
                    TaskCompletionChangedAction(TaskCompletion);
                }
            }
        }

        public void TaskComplete(TaskChangedModel changedModel)
        {
            if( m_LoggedTaskDic.ContainsKey(changedModel.task_model.task_id) )
            {
                var recordedChangedModel = m_LoggedTaskDic[changedModel.task_model.task_id];
                // A new date or window index counts as a new completion. The same task collectible
                // in window 1 after window 0 logs twice in a day, while the per-second repeats
                // within one window do not.
                var needLog = changedModel.task_date != recordedChangedModel.task_date ||
                              changedModel.task_index != recordedChangedModel.task_index;
                if( needLog )
                {
                    m_LoggedTaskDic[changedModel.task_model.task_id] = changedModel;
                    
                    EventLogger.Instance.LogEvent( "complete_task", "type", changedModel.task_model.task_id );
                    CarPuzzlesBehaviorEventsHelper.LogCompleteTask(changedModel.task_model.task_id);
                }
            }
            else
            {
                m_LoggedTaskDic[changedModel.task_model.task_id] = changedModel;
                    
                EventLogger.Instance.LogEvent( "complete_task", "type", changedModel.task_model.task_id );
                CarPuzzlesBehaviorEventsHelper.LogCompleteTask(changedModel.task_model.task_id);
            }
        }
    }
}
