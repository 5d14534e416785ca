/*
 * Tracks a daily reward that can be claimed once in each of several time windows per day.
 * ParseData reads the per-window rewards and the window string and restores the last claim time.
 * SetTaskData then compares the window holding the current time with the window holding the last
 * claim, and either marks the task claimable or shows a countdown to the next window.
 * TimeDidUpdate repeats this check as time passes, and collecting saves the claim time and
 * recomputes the status; each change is reported to observers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaskEvent
{
	public class DailyTimeLimitTask : BaseTask, ITaskEventTest, ITaskEventTimeUpdate, ITaskEventRewardCollect
	{
		const string s_LastGetRewardTimeKey = "Daily_Time_Limit_Last_Get_Reward_Time_Key";
		/// <summary>
		/// Left at DateTime.MinValue when no claim time has been saved.
		/// </summary>
		DateTime m_LastGetRewardTime;
		string m_TaskTimeCollectionString;
		List<int> m_TaskRewardList;
		List<DailyTaskTimeModel> m_TaskTimeList;

		public DailyTimeLimitTask() { }

        public void ParseData(string task_id, string task_reward, string task_condition, string task_time)
        {
            TaskData = new TaskModel();
            TaskData.task_id = task_id;
            TaskData.task_type = TaskType.DailyTimeLimit;
            TaskData.max_complete_count = 1;

            m_TaskRewardList = new List<int>();
            // Rewards are comma-separated integers, one per window; a non-numeric entry makes
            // Convert.ToInt32 throw.
            string[] rewardArray = task_reward.Split(new char[] { ',' });
            foreach (string rewardString in rewardArray) {
                m_TaskRewardList.Add(Convert.ToInt32(rewardString));
            } 
            m_TaskTimeCollectionString = task_time;
            UpdateTaskTimeList();

            string lastGetRewardString = AdvancedPlayerPrefs.GetValue(LastGetRewardTimeKey(), string.Empty);
            if (!string.IsNullOrEmpty(lastGetRewardString)) {
                m_LastGetRewardTime = DateTime.Parse(lastGetRewardString);
            }

            SetTaskData();
            SendStatusChangedMessageToObserver();
        }

        void UpdateTaskTimeList() {
            if (m_TaskTimeList == null) {
                m_TaskTimeList = new List<DailyTaskTimeModel>();
            }
            // The windows are re-parsed when the list is empty or when the first window's day of
            // month differs from today's; only the Day component is compared.
            bool shouldUpdateList = (m_TaskTimeList.Count == 0 ||
                                     (m_TaskTimeList.Count > 0 && m_TaskTimeList[0].StartTime.Day != DateTime.Now.Day));
            if (shouldUpdateList) {
                m_TaskTimeList.Clear();
                // The time string is comma-separated "start-end" pairs, and each side is parsed by
                // TaskDataHelper.ParseTimeString.
                string[] timeArray = m_TaskTimeCollectionString.Split(new char[] { ',' });
                foreach (string timeString in timeArray) {
                    string[] timeScopeArray = timeString.Split(new char[] { '-' });
                    string startTimeString = timeScopeArray[0];
                    string endTimeString = timeScopeArray[1];
                    DateTime startTime = TaskDataHelper.ParseTimeString(startTimeString);
                    DateTime endTime = TaskDataHelper.ParseTimeString(endTimeString);
                    DailyTaskTimeModel timeModel = new DailyTaskTimeModel();
                    timeModel.StartTime = startTime;
                    timeModel.EndTime = endTime;
                    m_TaskTimeList.Add(timeModel);
                }
            }
        }

        string LastGetRewardTimeKey() {
            return TaskData.task_id + "_" + s_LastGetRewardTimeKey;
        }

        void SetTaskData() {
            int timeIndexOfLastGetRewardTime = -1;
            timeIndexOfLastGetRewardTime = TaskDataHelper.TimeIndexInTimeListScope(m_LastGetRewardTime, m_TaskTimeList);
            int currentTimeIndex = TaskDataHelper.TimeIndexInTimeListScope(DateTime.Now, m_TaskTimeList);
            // The task is claimable only when the last claim is not in the future and the current
            // time lies in a later window than that claim. E.g. a claim in window 0 with the
            // current time in window 1 gives 1 > 0, so the status is unreceived. A saved time
            // later than now keeps the task uncomplete.
            bool shouldSetTaskStatuToCompleted = (m_LastGetRewardTime <= DateTime.Now) && (currentTimeIndex > timeIndexOfLastGetRewardTime);
            TaskData.task_statu = shouldSetTaskStatuToCompleted ? TaskCompleteStatu.unreceived : TaskCompleteStatu.uncomplete;

            if (TaskData.task_statu == TaskCompleteStatu.unreceived) {
                TaskData.did_complete_count = 1;
                TaskData.count_down_time = string.Empty;
                // An index past the end of the reward list uses its last entry; e.g. rewards
                // "10,20" with the current time in window 2 pay 20.
                TaskData.task_reward = currentTimeIndex >= m_TaskRewardList.Count ? m_TaskRewardList[m_TaskRewardList.Count - 1] : m_TaskRewardList[currentTimeIndex];
            } else {
                TaskData.did_complete_count = 0;
                int nextTimeIndex = -1;
                // Otherwise the countdown and the displayed reward refer to the next window's
                // start.
                DateTime nextStartTime = TaskDataHelper.FindNextDailyTaskStartTime(DateTime.Now, m_TaskTimeList, out nextTimeIndex);
                TaskData.count_down_time = TaskDataHelper.TimeSpanStringBetweenTowTime(DateTime.Now, nextStartTime);
                TaskData.task_reward = nextTimeIndex >= m_TaskRewardList.Count ? m_TaskRewardList[m_TaskRewardList.Count - 1] : m_TaskRewardList[nextTimeIndex];
            }
        }

        #region ITaskEventTest

        public void SetTaskComplete()
        {
        }
        #endregion

        #region ITaskEventTimeUpdate

        public void TimeDidUpdate()
        {
            // The window list is refreshed first so that the indexes below are taken against the
            // current day's windows.
            UpdateTaskTimeList();
            SetTaskData();
            SendStatusChangedMessageToObserver();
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
        /// Same as CollectReward, since at most one reward is pending at a time.
        /// </summary>
        public int CollectRewardDeeply() {
            int collectReward = CollectRewardAndUpdateData();
            SendStatusChangedMessageToObserver();
            return collectReward;
        }

        int CollectRewardAndUpdateData() {
            int collectReward = 0;
            if (TaskData.task_statu == TaskCompleteStatu.unreceived)
            {
                collectReward = TaskData.task_reward;
                m_LastGetRewardTime = DateTime.Now;
                // The collection time is saved in the sortable "s" format, which DateTime.Parse
                // reads back the same under any device language or region.
                AdvancedPlayerPrefs.Save(LastGetRewardTimeKey(), m_LastGetRewardTime.ToString("s"));
                // Recomputing right after saving puts the claim and the current time in the same
                // window, so the status drops back to uncomplete until the next window begins.
                SetTaskData();
            }
            return collectReward;
        }
        #endregion
    } 
}
