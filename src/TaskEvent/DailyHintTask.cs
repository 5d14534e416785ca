/*
 * Counts hint uses today for the daily step task and stores the count on each use. Time updates,
 * the forced completion and reward claims all go through SetTaskData and then notify observers. A
 * new day's task starts only after any waiting step reward has been claimed.
 */
using System;
using UnityEngine;

namespace TaskEvent
{
    public class DailyHintTask : DailyAccumulationTask, ITaskEventTest, ITaskEventTimeUpdate, ITaskEventUseHint, ITaskEventRewardCollect
    {
        /// <summary>
        /// A value of -1 means the count is not loaded yet. ParseData loads it through
        /// GetAccumulationCount, so DidUseHint must come after ParseData, or the first hint would
        /// count as 0.
        /// </summary>
        int m_UseHintCount = -1;

        public DailyHintTask() { }

        protected override void StoreAccumulationCount()
        {
            AdvancedPlayerPrefs.Save<int>(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), m_UseHintCount);
        }

        protected override void ResetAccumulatonCount()
        {
            m_UseHintCount = 0;
            StoreAccumulationCount();
        }

        protected override int GetAccumulationCount()
        {
            if(m_UseHintCount == -1)
            {
                m_UseHintCount = AdvancedPlayerPrefs.GetValue<int>(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), 0);
            }
            return m_UseHintCount;
        }

        public void SetTaskComplete()
        {
            if(TaskData.task_statu != TaskCompleteStatu.received)
            {
                // Sets the count to the current step's threshold, so that step becomes claimable.
                m_UseHintCount = TaskData.max_complete_count;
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

        /// <summary>
        /// The game type is accepted but not recorded; every hint adds one whatever the game.
        /// </summary>
        public void DidUseHint(UserCoinManager.GameTypeForCoin gameType)
        {
            m_UseHintCount ++;
            StoreAccumulationCount();
            SetTaskData();
            SendStatusChangedMessageToObserver();
            DebugLogTaskStatus("use hint");
        }

        /// <summary>
        /// Returns the claimed step's reward, or 0 when no step was waiting.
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
            // Each pass adds one step's reward and moves the index on; the loop stops at the first
            // step not yet reached or once past the last step.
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
            // Keeps yesterday's task while a step reward is still unclaimed.
            return m_TaskStartTime.Date != DateTime.Today && TaskData.task_statu != TaskCompleteStatu.unreceived;
        }
    }
}
