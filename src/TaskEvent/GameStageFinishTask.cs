/*
 * Runs a permanent task that pays task_reward once for each finished stage of the game type named
 * in task_condition. Two stored counters drive its state: stages finished and rewards received.
 * SetTaskData shows one claimable reward at a time while received trails finished, and shows the
 * task as done once every stage of the registered game controller is finished. The controller is
 * registered after ParseData, and until then the task cannot be shown as done.
 */
using System;
using UnityEngine;

namespace TaskEvent
{
    public class GameStageFinishTask : BaseTask, ITaskEventTest, ITaskEventRegisterGameController, ITaskEventGameStageFinish, ITaskEventRewardCollect
    {
        /// <summary>
        /// Both counts are stored per task id and are not reset here.
        /// </summary>
        const string s_ReceivedCountKey = "Permanent_Task_Stage_Received_Count_Key";
        const string s_DidFinishCountKey = "Permanet_Task_Stage_Did_Finish_Count_Key";
        UserCoinManager.GameTypeForCoin m_GameType;
        int m_ReceivedRewardCount;
        int m_DidFinishStageCount;
        GameSelectionController m_GameController;

        public GameStageFinishTask() { }

        public override void ParseData(TaskLocalDataModel dataModel)
        {
            TaskData = new TaskModel();
            TaskData.task_id = dataModel.task_id;
            TaskData.task_name = dataModel.task_name;
            TaskData.task_type = TaskType.Permanet;
            TaskData.task_flag = dataModel.task_flag;
            TaskData.progress_remind = dataModel.progress_remind;
            TaskData.task_reward = System.Convert.ToInt32(dataModel.task_reward);
            TaskData.count_down_time = string.Empty;
            // task_condition must be a GameTypeForCoin member name, or Enum.Parse throws.
            m_GameType = (UserCoinManager.GameTypeForCoin)System.Enum.Parse(typeof(UserCoinManager.GameTypeForCoin), dataModel.task_condition);
            m_ReceivedRewardCount = AdvancedPlayerPrefs.GetValue(GameStageKey(s_ReceivedCountKey), 0);
            m_DidFinishStageCount = AdvancedPlayerPrefs.GetValue(GameStageKey(s_DidFinishCountKey), 0);
            SetTaskData();
        }

        void SetTaskData()
        {
            if(m_ReceivedRewardCount < m_DidFinishStageCount)
            {
                // Progress is shown as one step past the claims already made: with 2 received and
                // 5 finished, TaskData reads 3 / 3 and is claimable.
                TaskData.did_complete_count = m_ReceivedRewardCount + 1;
                TaskData.max_complete_count = m_ReceivedRewardCount + 1;
                TaskData.task_statu = TaskCompleteStatu.unreceived;

                if(TaskCompleteObserver != null)
                {
                    TaskChangedModel model = new TaskChangedModel();
                    model.task_model = TaskData;
                    // Here task_index carries the finished-stage count and task_date is empty.
                    model.task_index = m_DidFinishStageCount;
                    model.task_date = string.Empty;
                    TaskCompleteObserver.TaskComplete(model);
                }
            }
            else if(TaskCleared())
            {
                TaskData.did_complete_count = m_DidFinishStageCount;
                TaskData.max_complete_count = m_DidFinishStageCount;
                TaskData.task_statu = TaskCompleteStatu.received;
            }
            else
            {
                TaskData.did_complete_count = m_ReceivedRewardCount;
                TaskData.max_complete_count = m_ReceivedRewardCount + 1;
                TaskData.task_statu = TaskCompleteStatu.uncomplete;
            }
        }

        bool TaskCleared()
        {
            // Without a registered controller the total stage count is unknown, so the task is
            // never reported as done.
            if(m_GameController != null)
            {
                return m_DidFinishStageCount >= m_GameController.TotalStages();
            }
            return false;
        }

         string GameStageKey(string suffix)
        {
            return TaskData.task_id + "_" + suffix;
        }

        /// <summary>
        /// Counts as one finished stage of this task's own game type.
        /// </summary>
        public void SetTaskComplete()
        {
            GameStageDidFinish(m_GameType);
        }

        public void RegisterGameController(UserCoinManager.GameTypeForCoin gameType, GameSelectionController gameController)
        {
            // Controllers for other game types are ignored; the matching one lets SetTaskData
            // check for completion right away.
            if(gameType == m_GameType)
            {
                m_GameController = gameController;
                SetTaskData();
            }
        }

        public void GameStageDidFinish(UserCoinManager.GameTypeForCoin gameType)
        {
            // Finishes of other game types are ignored, so several stage tasks can receive the
            // same event.
            if(m_GameType == gameType)
            {
                m_DidFinishStageCount ++;
                AdvancedPlayerPrefs.Save(GameStageKey(s_DidFinishCountKey), m_DidFinishStageCount);
                SetTaskData();
                SendStatusChangedMessageToObserver();
                DebugLogTaskStatus("stage finish: " + gameType.ToString());
            }
        }

        public int CollectReward()
        {
            int rewardCount = CollectRewardAndUpdateData();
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
            // Claims every waiting reward: with 2 received and 5 finished it returns 3 times
            // task_reward.
            while(m_ReceivedRewardCount < m_DidFinishStageCount)
            {
                rewardCount += CollectRewardAndUpdateData();
            }
            SendStatusChangedMessageToObserver();

            if(rewardCount > 0)
            {
                DebugLogTaskStatus("collect reward deeply: " + rewardCount);
            }
            return rewardCount;
        }

        /// <summary>
        /// Returns 0 and changes nothing when no reward is waiting.
        /// </summary>
        int CollectRewardAndUpdateData()
        {
            int rewardCount = 0;
            if(m_ReceivedRewardCount < m_DidFinishStageCount)
            {
                rewardCount = TaskData.task_reward;
                m_ReceivedRewardCount ++;
                AdvancedPlayerPrefs.Save(GameStageKey(s_ReceivedCountKey), m_ReceivedRewardCount);
                SetTaskData();
            }

            return rewardCount;
        }
    }
}
