/*
 * Counts how many distinct game types were played today, using a dictionary keyed by game type
 * whose size is the step count, so replaying a type adds nothing. The dictionary is stored as one
 * string of type:count pairs and rebuilt lazily on first read. Step progress, claiming and the
 * daily reset follow the shared flow through SetTaskData, with observers notified after each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskEvent
{
    public class DailyGameTypePlayTask : DailyAccumulationTask, ITaskEventTest, ITaskEventTimeUpdate, ITaskEventGamePlay, ITaskEventRewardCollect
    {
        /// <summary>
        /// Null until first read; GetAccumulationCount creates it during ParseData, which
        /// GameDidPlay relies on.
        /// </summary>
        Dictionary<UserCoinManager.GameTypeForCoin, int> m_GameTypePlayCollection;
        public DailyGameTypePlayTask() { }

        protected override void StoreAccumulationCount()
        {
            if(m_GameTypePlayCollection != null)
            {
                // For example, playing Fill and Number gives "Fill:1,Number:1"; enum names are
                // written so that Enum.Parse can read them back.
                IEnumerable<string> descriptionsEnumberable = m_GameTypePlayCollection.Select(d => string.Format("{0}:{1}", d.Key, d.Value));
                string descriptions = string.Join(",", descriptionsEnumberable.ToArray());
                AdvancedPlayerPrefs.Save(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), descriptions);
            }
        }

        protected override void ResetAccumulatonCount()
        {
            if(m_GameTypePlayCollection != null)
            {
                // Clearing and then storing writes an empty string, which GetAccumulationCount
                // reads as no games played.
                m_GameTypePlayCollection.Clear();
            }
            else
            {
                m_GameTypePlayCollection = new Dictionary<UserCoinManager.GameTypeForCoin, int>();
            }
            StoreAccumulationCount();
        }

        protected override int GetAccumulationCount()
        {
            if(m_GameTypePlayCollection == null)
            {
                m_GameTypePlayCollection = new Dictionary<UserCoinManager.GameTypeForCoin, int>();
                string descriptions = AdvancedPlayerPrefs.GetValue<string>(DailyTaskStoreParamKey(s_TaskAccumulationCountKey), string.Empty);
                // An empty store leaves the dictionary empty, giving a count of 0.
                if(!string.IsNullOrEmpty(descriptions))
                {
                    string[] items = descriptions.Split(',');
                    foreach(string item in items)
                    {
                        string[] kv = item.Split(':');
                        // A name that is not a GameTypeForCoin member makes Enum.Parse throw
                        // ArgumentException, and an item with no colon throws
                        // IndexOutOfRangeException.
                        UserCoinManager.GameTypeForCoin gameType = (UserCoinManager.GameTypeForCoin)System.Enum.Parse(typeof(UserCoinManager.GameTypeForCoin), kv[0]);
                        int count = System.Convert.ToInt32(kv[1]);
                        m_GameTypePlayCollection[gameType] = count;
                    }
                }
            }
            // The values are ignored; only the number of keys counts.
            return m_GameTypePlayCollection.Count;
        }

        public void SetTaskComplete()
        {
            if(TaskData.task_statu != TaskCompleteStatu.received)
            {
                // Replaces today's set with four types, for a count of 4, which completes the
                // current step only when its threshold is at most 4.
                m_GameTypePlayCollection = new Dictionary<UserCoinManager.GameTypeForCoin, int>();
                m_GameTypePlayCollection[UserCoinManager.GameTypeForCoin.Fill] = 1;
                m_GameTypePlayCollection[UserCoinManager.GameTypeForCoin.Letmeout] = 1;
                m_GameTypePlayCollection[UserCoinManager.GameTypeForCoin.Number] = 1;
                m_GameTypePlayCollection[UserCoinManager.GameTypeForCoin.Plumber] = 1;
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
            // Stores 1 whatever was there before, so playing the same type twice leaves the count
            // unchanged.
            m_GameTypePlayCollection[gameType] = 1;
            StoreAccumulationCount();
            SetTaskData();
            SendStatusChangedMessageToObserver();
            DebugLogTaskStatus("game type play: " + gameType.ToString());
        }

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
            // Loops until a step is not reached or all steps are claimed, adding each claimed
            // step's reward.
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
            // True only on a later day with no reward waiting, so an unclaimed step survives
            // midnight.
            return m_TaskStartTime.Date != DateTime.Today && TaskData.task_statu != TaskCompleteStatu.unreceived;
        }
    }
}
