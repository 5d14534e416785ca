/*
 * Holds a task's TaskModel and broadcasts its changes. Subclasses fill TaskData in ParseData, then
 * call SendStatusChangedMessageToObserver after each change, so every registered IBaseTaskObserver
 * receives the same TaskData object. The separate TaskCompleteObserver field is a single listener
 * that subclasses call when a step is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskEvent
{
    public class BaseTask
    {
        public TaskModel TaskData;
        /// <summary>
        /// The add and remove methods below keep this list free of nulls and duplicates.
        /// </summary>
        private List<IBaseTaskObserver> m_ObserverList;
        public ITaskComplete TaskCompleteObserver;

        public BaseTask()
        {
            m_ObserverList = new List<IBaseTaskObserver>();
        }
        public virtual void ParseData(TaskLocalDataModel dataModel)
        {
            
        }

        public void AddTaskStatusChangedObserver(IBaseTaskObserver observer)
        {
            if(observer != null && !m_ObserverList.Contains(observer))
            {
                m_ObserverList.Add(observer);
            }
        }

        public void RemoveTaskStatusChangedObserver(IBaseTaskObserver observer)
        {
            if(observer != null && m_ObserverList.Contains(observer))
            {
                m_ObserverList.Remove(observer);
            }
        }

        /// <summary>
        /// Observers must not add or remove observers from inside TaskStatusChanged, because
        /// changing a List during its foreach throws InvalidOperationException.
        /// </summary>
        protected void SendStatusChangedMessageToObserver()
        {
            foreach(IBaseTaskObserver observer in m_ObserverList)
            {
                observer.TaskStatusChanged(TaskData);
            }
        }

        /// <summary>
        /// Reads TaskData fields, so ParseData must have run first.
        /// </summary>
        protected void DebugLogTaskStatus(string extraInfo)
        {
            string taskType = this.GetType().ToString();
            string taskId = TaskData.task_id;
            string reward = TaskData.task_reward.ToString();
            string progress = TaskData.did_complete_count.ToString() + " / " + TaskData.max_complete_count.ToString();
            string taskStatus = TaskData.task_statu.ToString();
            string countDownTime = TaskData.count_down_time;
            string info = string.Format("[TaskEvent] TaskType: {0}, TaskId: {1}, TaskReward: {2}, TaskProgress: {3}, TaskStatu: {4}, CountDown: {5}, Event: {6}", taskType, taskId, reward, progress, taskStatus, countDownTime, extraInfo);
            Debug.Log(info);
        }
    }
}
