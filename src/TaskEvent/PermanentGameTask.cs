/*
 * Counts finished stages of one game type as pending rewards, each worth the fixed task_reward,
 * and pays them out on collection. The game type comes from task_condition. The pending count is
 * kept in saved preferences under a per-task key, so it survives restarts. Every change to the
 * count is saved at once and followed by SetTaskData.
 */
using System;
using UnityEngine;

namespace TaskEvent
{
	public class PermanentGameTask :  BaseTask, ITaskEventTest, ITaskEventGameStageFinish, ITaskEventRewardCollect
	{
        const string s_GameStageFinishCountKey = "Permanent_Task_Stage_Finish_Key";
		UserCoinManager.GameTypeForCoin m_GameType;
		int m_UnreceivedRewardCount;

		public PermanentGameTask() { }

        public void ParseData(string task_id, string task_reward, string task_condition, string task_time)
        {
			TaskData = new TaskModel();
			TaskData.task_id = task_id;
			TaskData.task_type = TaskType.Permanet;
			// task_reward is a single integer here, paid once for each pending stage.
			TaskData.task_reward = Convert.ToInt32(task_reward);
			TaskData.max_complete_count = 1;
			TaskData.count_down_time = "00:00:00";

			// task_condition is parsed with Enum.Parse, which is case-sensitive in this form and
			// throws on an unknown name.
			m_GameType = (UserCoinManager.GameTypeForCoin)Enum.Parse(typeof(UserCoinManager.GameTypeForCoin), task_condition);
			m_UnreceivedRewardCount = AdvancedPlayerPrefs.GetValue(PermanentRewardCountKey(), 0);

            SetTaskData();
        }
        
        void SetTaskData() {
            TaskData.did_complete_count = m_UnreceivedRewardCount;
            // Any pending count above zero makes the status uncomplete; zero makes it unreceived.
            TaskData.task_statu = (m_UnreceivedRewardCount > 0) ? TaskCompleteStatu.uncomplete : TaskCompleteStatu.unreceived;
        }

        string PermanentRewardCountKey()
        {
            return TaskData.task_id + "_" + s_GameStageFinishCountKey;
        }

        #region ITaskEventTest
        public void SetTaskComplete()
        {
            GameStageDidFinish(m_GameType);
        }
        #endregion

        #region ITaskEventGameStageFinish
        public void GameStageDidFinish(UserCoinManager.GameTypeForCoin gameType)
        {
            // Stages of other game types are ignored.
            if (m_GameType == gameType) {
                m_UnreceivedRewardCount ++;
                AdvancedPlayerPrefs.Save(PermanentRewardCountKey(), m_UnreceivedRewardCount);
                SetTaskData();
                SendStatusChangedMessageToObserver();
            }
        }
        #endregion
        #region ITaskEventRewardCollect
        public int CollectReward()
        {
            int collectReward = CollectRewardAndUpdateData();
            SendStatusChangedMessageToObserver();
            return collectReward;
        }
        /// <summary>
        /// Drains every pending reward and notifies observers once; e.g. three pending rewards at
        /// 50 each return 150.
        /// </summary>
        public int CollectRewardDeeply() {
            int collectReward = 0;
            while (m_UnreceivedRewardCount > 0) {
                collectReward += CollectRewardAndUpdateData();
            }
            SendStatusChangedMessageToObserver();
            return collectReward;
        }

        int CollectRewardAndUpdateData() {
            int rewardReturn = 0;
            // With nothing pending, a collection returns 0 and changes nothing.
            if (m_UnreceivedRewardCount > 0)
            {
                rewardReturn = TaskData.task_reward;
                m_UnreceivedRewardCount --;
                AdvancedPlayerPrefs.Save(PermanentRewardCountKey(), m_UnreceivedRewardCount);
                SetTaskData();
            }
            return rewardReturn;
        }
        #endregion
    }
}
