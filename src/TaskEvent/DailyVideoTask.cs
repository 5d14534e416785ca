/*
 * Counts videos played today for the daily step task and stores the count after each play. Claims,
 * time updates and the forced completion all go through SetTaskData and then notify observers.
 * Step rewards must be claimed before a new day's task can replace them.
 */
using System;
using UnityEngine;

namespace TaskEvent
{
    public class DailyVideoTask : DailyAccumulationTask, ITaskEventTest, ITaskEventTimeUpdate, ITaskEventVideoPlay, ITaskEventRewardCollect
    {
        /// <summary>
        /// A value of -1 means the count is not loaded yet. GetAccumulationCount fills it from
        /// storage, so ParseData must run before VideoDidPlay.
        /// </summary>
        int m_VideoPlayCount = -1;

        public DailyVideoTask() { }

        protected override void StoreAccumulationCount()
        {
            AdvancedPlayerPrefs.Save<int>(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), m_VideoPlayCount);
        }

        protected override void ResetAccumulatonCount()
        {
            m_VideoPlayCount = 0;
            StoreAccumulationCount();
        }

        protected override int GetAccumulationCount()
        {
            if(m_VideoPlayCount == -1)
            {
                m_VideoPlayCount = AdvancedPlayerPrefs.GetValue<int>(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), 0);
            }
            return m_VideoPlayCount;
        }

        public void SetTaskComplete()
        {
            if(TaskData.task_statu != TaskCompleteStatu.received)
            {
                // Completes only the current step by raising the count to its threshold; nothing
                // happens once all steps are claimed.
                m_VideoPlayCount = TaskData.max_complete_count;
                StoreAccumulationCount();
                SetTaskData();
                SendStatusChangedMessageToObserver();
            }
        }

        /// <summary>
        /// Restarts the task on a new day once no reward is waiting, and refreshes the countdown
        /// that is shown after all steps are claimed.
        /// </summary>
        public void TimeDidUpdate()
        {
            if(ShouldStartNewTask())
            {
                StartNewTask();
                DebugLogTaskStatus("start new task");
            }
            SetTaskData();
            SendStatusChangedMessageToObserver();
        }

        public void VideoDidPlay()
        {
            m_VideoPlayCount ++;
            StoreAccumulationCount();
            SetTaskData();
            SendStatusChangedMessageToObserver();
            DebugLogTaskStatus("video play");
        }

        /// <summary>
        /// Returns the claimed step's reward, or 0 when the current step is not complete or all
        /// steps are claimed.
        /// </summary>
        public int CollectReward()
        {
            int rewardCount = CollectRewardAndUpdateData();
            if(ShouldStartNewTask())
            {
                StartNewTask();
                SetTaskData();
            }
            SendStatusChangedMessageToObserver();

            if(rewardCount > 0)
            {
                DebugLogTaskStatus("collect reward: " + rewardCount);
            }
            return rewardCount;
        }

        public int CollectRewardDeeply()
        {
            int rewardCount = 0;
            // With thresholds "2,4", a count of 5 and index 0, both steps are claimed and the loop
            // ends with the task shown as received.
            while(TaskData.task_statu == TaskCompleteStatu.unreceived)
            {
                rewardCount += CollectRewardAndUpdateData();
            }

            if(ShouldStartNewTask())
            {
                StartNewTask();
                SetTaskData();
            }
            SendStatusChangedMessageToObserver();

            if(rewardCount > 0)
            {
                DebugLogTaskStatus("collect reward deeply: " + rewardCount);
            }
            return rewardCount;
        }

        int CollectRewardAndUpdateData()
        {
            int rewardCount = 0;
            if(TaskData.task_statu == TaskCompleteStatu.unreceived)
            {
                rewardCount = TaskData.task_reward;
                m_TaskIndex ++;
                AdvancedPlayerPrefs.Save(DailyTaskStoreParamKey(s_TaskIndexKey), m_TaskIndex);
                SetTaskData();
            }

            return rewardCount;
        }

        bool ShouldStartNewTask()
        {
            return m_TaskStartTime.Date != DateTime.Today && TaskData.task_statu != TaskCompleteStatu.unreceived;
        }
    }
}
