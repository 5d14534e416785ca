/*
 * Counts games played today for the daily step task and stores the count after each change. The
 * game-play, time-update and reward-collection entry points all update TaskData through
 * SetTaskData and then notify observers. Claiming a reward advances the step index, and a new
 * day's task starts only once no step reward is waiting.
 */
using System;
using UnityEngine;

namespace TaskEvent
{
    public class DailyGameAccumulateTask : DailyAccumulationTask, ITaskEventTest, ITaskEventTimeUpdate, ITaskEventGamePlay, ITaskEventRewardCollect
    {
        /// <summary>
        /// A value of -1 means the count is not loaded yet. GetAccumulationCount loads it during
        /// ParseData, so GameDidPlay needs ParseData to have run first.
        /// </summary>
        int m_PlayGameCount = -1;

        public DailyGameAccumulateTask() { }

        protected override void StoreAccumulationCount()
        {
            AdvancedPlayerPrefs.Save<int>(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), m_PlayGameCount);
        }

        protected override void ResetAccumulatonCount()
        {
            m_PlayGameCount = 0;
            StoreAccumulationCount();
        }

        protected override int GetAccumulationCount()
        {
            if(m_PlayGameCount == -1)
            {
                m_PlayGameCount = AdvancedPlayerPrefs.GetValue<int>(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), 0);
            }
            return m_PlayGameCount;
        }

        /// <summary>
        /// Raises the count to the current step's threshold, which completes only that step; does
        /// nothing once all steps are claimed.
        /// </summary>
        public void SetTaskComplete()
        {
            if(TaskData.task_statu != TaskCompleteStatu.received)
            {
                m_PlayGameCount = TaskData.max_complete_count;
                StoreAccumulationCount();
                SetTaskData();
                SendStatusChangedMessageToObserver();
            }
        }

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

        public void GameDidPlay(UserCoinManager.GameTypeForCoin gameType)
        {
            m_PlayGameCount++;
            StoreAccumulationCount();
            SetTaskData();
            SendStatusChangedMessageToObserver();
            DebugLogTaskStatus("game accumlate play: " + gameType.ToString());
        }

        /// <summary>
        /// Claims at most one step, then starts the new day only if no further step is waiting.
        /// </summary>
        public int CollectReward()
        {
            int rewardCount = CollectRewardAndUpdateData();
            if(ShouldStartNewTask())
            {
                StartNewTask();
                SetTaskData();
            }
            if(rewardCount > 0)
            {
                DebugLogTaskStatus("collect reward: " + rewardCount);
            }
            SendStatusChangedMessageToObserver();
            return rewardCount;
        }

        public int CollectRewardDeeply()
        {
            int rewardCount = 0;
            // Each pass advances the index until a step is not reached or all steps are claimed:
            // with "3,5,10", a count of 6 and index 0, it claims steps 0 and 1 and stops at 6 /
            // 10.
            while(TaskData.task_statu == TaskCompleteStatu.unreceived)
            {
                rewardCount += CollectRewardAndUpdateData();
            }

            if(ShouldStartNewTask())
            {
                StartNewTask();
                SetTaskData();
            }

            if(rewardCount > 0)
            {
                DebugLogTaskStatus("collect reward deeply: " + rewardCount);
            }
            SendStatusChangedMessageToObserver();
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
            // A waiting reward holds back the reset, so the reward is not lost when the day
            // changes.
            return m_TaskStartTime.Date != DateTime.Today && TaskData.task_statu != TaskCompleteStatu.unreceived;
        }
    }
}
