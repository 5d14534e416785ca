/*
 * Implements a daily reward that can be collected once in each configured time window of the day.
 * ParseData reads the comma-separated rewards and "start-end" windows from config, restores the
 * last collection time and count from AdvancedPlayerPrefs, then SetTaskData works out the status,
 * countdown and reward. DidLogin records the server login time, and the device clock is checked
 * against it. TimeDidUpdate rebuilds the windows when the day changes and recomputes the status.
 * CollectReward pays out, stores the collection time and recomputes. TaskDataHelper parses the
 * times and finds windows.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace TaskEvent
{
    public class LoginRewardTask : BaseTask, ITaskEventLogin, ITaskEventTimeUpdate, ITaskEventRewardCollect
    {
        private const string s_LastGetRewardTimeKey = "Daily_Time_Limit_Last_Get_Reward_Time_Key";
        private const string s_GetRewardCountKey= "Daily_Time_Limit_Get_Reward_Count_Key";
        private const string s_LastLoginDateKey = "Daily_Time_Limit_Last_Login_Date_Key";
        /// <summary>
        /// Largest allowed gap, in hours, between the device clock and the server login time plus
        /// time since startup.
        /// </summary>
        private const float s_TimeValidHours = 1;

        private DateTime m_LastGetRewardTime;
        private string m_TaskTimeCollectionString;
        private List<int> m_TaskRewardList;
        private List<DailyTaskTimeModel> m_TaskTimeList;
        private int m_GetRewardCount;
        private DateTime m_LastLoginTime;
        /// <summary>
        /// Set only by DidLogin; until then it stays DateTime.MinValue, so CurrentTimeIsValid fails
        /// and the task cannot become collectible.
        /// </summary>
        private DateTime m_CurrentLoginTime;

        public LoginRewardTask():base()
        {}

        public override void ParseData(TaskLocalDataModel dataModel)
        {
            TaskData = new TaskModel();
            TaskData.task_id = dataModel.task_id;
            TaskData.task_name = dataModel.task_name;
            TaskData.task_type = TaskType.DailyTimeLimit;
            TaskData.task_flag = dataModel.task_flag;
            TaskData.max_complete_count = 1;
            
            m_TaskRewardList = new List<int>();
            // One integer per time window; a non-numeric entry makes Convert.ToInt32 throw.
            var rewards = dataModel.task_reward.Split(',');
            foreach( var rewardString in rewards )
            {
                m_TaskRewardList.Add(Convert.ToInt32(rewardString));
            }
            m_TaskTimeCollectionString = dataModel.task_time;
            UpdateTaskTimeList();
            
            // TaskData must already be assigned, as it is above, because the key prefix comes from
            // its task_id.
            var lastTimeString = AdvancedPlayerPrefs.GetValue<string>(LoginRewardTaskKey(s_LastGetRewardTimeKey), string.Empty);
            if( !string.IsNullOrEmpty(lastTimeString) )
            {
                // Written in the "s" sortable format by CollectRewardAndUpdateData; when absent it
                // stays DateTime.MinValue, which falls in no window and gives index -1.
                m_LastGetRewardTime = DateTime.Parse(lastTimeString);
            }
            var lastLoginString = AdvancedPlayerPrefs.GetValue<string>(LoginRewardTaskKey(s_LastLoginDateKey), string.Empty);
            if( !string.IsNullOrEmpty(lastLoginString) )
            {
                m_LastLoginTime = DateTime.Parse(lastLoginString);
            }
            m_GetRewardCount = AdvancedPlayerPrefs.GetValue<int>(LoginRewardTaskKey(s_GetRewardCountKey), 0);
            
            SetTaskData();
            SendStatusChangedMessageToObserver();
        }

        private void UpdateTaskTimeList()
        {
            if( m_TaskTimeList == null )
            {
                m_TaskTimeList = new List<DailyTaskTimeModel>();
            }

            // Window times are anchored to DateTime.Today when parsed, so the list is rebuilt when
            // it is empty or after midnight, when the first window's day no longer matches today.
            var shouldRefreshList = m_TaskTimeList.Count == 0 ||
                                    m_TaskTimeList.Count > 0 &&
                                    m_TaskTimeList[0].StartTime.Day != DateTime.Now.Day;
            
            if( shouldRefreshList )
            {
                m_TaskTimeList.Clear();
                var timeStringArray = m_TaskTimeCollectionString.Split(',');
                foreach( var timeString in timeStringArray )
                {
                    // Every entry must contain '-'; an entry without an end time throws
                    // IndexOutOfRangeException.
                    var startEnd = timeString.Split('-');
                    var startTimeString = startEnd[0];
                    var endTimeString = startEnd[1];
                    var startTime = TaskDataHelper.ParseTimeString(startTimeString);
                    var endTime = TaskDataHelper.ParseTimeString(endTimeString);
                    var dailyTimeModel = new DailyTaskTimeModel();
                    dailyTimeModel.StartTime = startTime;
                    dailyTimeModel.EndTime = endTime;
                    m_TaskTimeList.Add(dailyTimeModel);
                }
            }
            
        }

        private string LoginRewardTaskKey(string key)
        {
            return TaskData.task_id + "_" + key;
        }
        
        private void SetTaskData()
        {
            var lastTimeIndex = -1;
            // This is the last window containing the previous collection, or -1 if none does, for
            // example when the collection happened yesterday and today's windows cannot contain
            // it.
            lastTimeIndex = TaskDataHelper.TimeIndexInTimeListScope(m_LastGetRewardTime, m_TaskTimeList);
                
            var currentTimeIndex = TaskDataHelper.TimeIndexInTimeListScope(DateTime.Now, m_TaskTimeList);
            
            // With windows 08:00-10:00 and 12:00-14:00 and a collection at 09:00 (index 0), at
            // 12:30 the current index is 1, which is greater than 0, so the task is unreceived. At
            // 11:00 the index is -1, so it is uncomplete. The first test keeps a collection time
            // that lies in the future, after the clock is set back, from counting.
            var shouldComplete = m_LastGetRewardTime <= DateTime.Now && currentTimeIndex > lastTimeIndex;
            
            var oldStatus = TaskData.task_statu;
            TaskData.task_statu = shouldComplete ? TaskCompleteStatu.unreceived : TaskCompleteStatu.uncomplete;

            if( oldStatus != TaskData.task_statu )
            {
                DebugLogTaskStatus("login reward statu changed");
            }
            // This runs after the status-change log, so a clock mismatch overrides a collectible
            // status without being logged.
            if( !CurrentTimeIsValid() )
            {
                TaskData.task_statu = TaskCompleteStatu.uncomplete;
            }
            
            if( TaskData.task_statu == TaskCompleteStatu.unreceived )
            {
                // SetTaskData runs every second, so this fires repeatedly within a window;
                // TaskManager filters out repeats by date and window index.
                if( TaskCompleteObserver != null )
                {
                    var changedModel = new TaskChangedModel();
                    changedModel.task_model = TaskData;
                    changedModel.task_index = currentTimeIndex;
                    changedModel.task_date = DateTime.Today.ToShortDateString();
                    
                    TaskCompleteObserver.TaskComplete(changedModel);
                }
                
                TaskData.did_complete_count = 1;
                TaskData.count_down_time = string.Empty;
                // Rewards are matched to windows by index, and extra windows reuse the last
                // reward: with rewards 10,20, window index 2 pays 20.
                TaskData.task_reward = currentTimeIndex >= m_TaskRewardList.Count ? m_TaskRewardList[m_TaskRewardList.Count-1] : m_TaskRewardList[currentTimeIndex];
            }
            else
            {
                TaskData.did_complete_count = 0;
                
                var nextIndex = -1;
                // When now is past every window, this wraps to the first window tomorrow with
                // index 0.
                var nextTaskTime = TaskDataHelper.FindNextDailyTaskStartTime(DateTime.Now, m_TaskTimeList, out nextIndex);
                 
                TaskData.count_down_time = TaskDataHelper.TimeSpanStringBetweenTowTime(DateTime.Now, nextTaskTime);
                TaskData.task_reward = nextIndex >= m_TaskRewardList.Count ? m_TaskRewardList[m_TaskRewardList.Count-1] : m_TaskRewardList[nextIndex];
            }
        }

        private bool CurrentTimeIsValid()
        {
            // Compares the device clock with login time plus time since startup; a drift under one
            // hour in total passes, e.g. 59 minutes, and a day and 30 minutes does not.
            return Mathf.Abs((float)(DateTime.Now - m_CurrentLoginTime - System.TimeSpan.FromSeconds(Time.realtimeSinceStartup)).TotalHours) < s_TimeValidHours;
        }

        public void DidLogin(long loginTime)
        {
            // loginTime is taken as milliseconds since the Unix epoch; zero or negative values are
            // ignored.
            if( loginTime > 0 )
            {
                var currentTimeZone = System.TimeZone.CurrentTimeZone;
                // The epoch is shifted to local time so the result can be compared with
                // DateTime.Now.
                DateTime origin = currentTimeZone.ToLocalTime(new System.DateTime(1970,1,1));
                m_CurrentLoginTime = origin.AddMilliseconds(loginTime);;
                AdvancedPlayerPrefs.Save(LoginRewardTaskKey(s_LastLoginDateKey), m_CurrentLoginTime.ToString("s"));
            }
        }
        
        public void TimeDidUpdate()
        {
            UpdateTaskTimeList();
            SetTaskData();
            SendStatusChangedMessageToObserver();
        }

        /// <summary>
        /// Behaves the same as CollectRewardDeeply; the dispatcher uses this one for single-task
        /// collection and the other for collect-all.
        /// </summary>
        public int CollectReward()
        {
            var reward = CollectRewardAndUpdateData();
            SendStatusChangedMessageToObserver();
            
            return reward;
        }

        public int CollectRewardDeeply()
        {
            var reward = CollectRewardAndUpdateData();
            SendStatusChangedMessageToObserver();
            
            return reward;
        }

        private int CollectRewardAndUpdateData()
        {
            var collectReward = 0;
            // Pays only when a reward is waiting. Recomputing afterward puts the new collection
            // time in the current window (for example index 1 against 1, not greater), so a second
            // call in the same window returns 0.
            if( TaskData.task_statu == TaskCompleteStatu.unreceived )
            {
                collectReward = TaskData.task_reward;
                
                m_LastGetRewardTime = DateTime.Now;
                AdvancedPlayerPrefs.Save(LoginRewardTaskKey(s_LastGetRewardTimeKey), m_LastGetRewardTime.ToString("s"));
            
                m_GetRewardCount++;
                AdvancedPlayerPrefs.Save(LoginRewardTaskKey(s_GetRewardCountKey), m_GetRewardCount);
            
                SetTaskData();
            }
            return collectReward;
        }
    }

    public class TaskDataHelper
    {
        /// <summary>
        /// Parses "HH:MM:SS" onto today's date, so "14:30:00" gives today at 14:30; all three parts
        /// are required.
        /// </summary>
        public static DateTime ParseTimeString(string timeString)
        {
            var time = DateTime.Today;
            var clockArray = timeString.Split(':');
            time = time.AddHours(Convert.ToInt32(clockArray[0]));
            time = time.AddMinutes(Convert.ToInt32(clockArray[1]));
            time = time.AddSeconds(Convert.ToInt32(clockArray[2]));
            
            return time;
        }
        
        /// <summary>
        /// Bounds are inclusive on both ends, and when windows overlap the last matching index
        /// wins.
        /// </summary>
        public static int TimeIndexInTimeListScope(DateTime testTime, List<DailyTaskTimeModel> timeList)
        {
            var isNoList = timeList == null || timeList.Count == 0;
            if( isNoList )
            {
                return -1;
            }
            
            var index = -1;
            for( var i=0; i<timeList.Count; i++ )
            {
                var timeModel = timeList[i];
                
                var isInScope = timeModel.StartTime <= testTime && testTime <= timeModel.EndTime;
                if( isInScope )
                {
                    index = i;
                }
            }

            return index;
        }
        
        /// <summary>
        /// Returns the first window that starts after testTime, which gives the nearest one only if
        /// the list is sorted by start time; an empty list gives now and index -1.
        /// </summary>
        public static DateTime FindNextDailyTaskStartTime(DateTime testTime, List<DailyTaskTimeModel> timeList, out int nextTaskTimeIndex)
        {
            var isNoList = timeList == null || timeList.Count == 0;
            if( isNoList )
            {
                nextTaskTimeIndex = -1;
                return DateTime.Now;
            }
            
            nextTaskTimeIndex = -1;
            for( var i=0; i<timeList.Count; i++ )
            {
                var taskModel = timeList[i];
                if( testTime < taskModel.StartTime )
                {
                    nextTaskTimeIndex = i;
                    return taskModel.StartTime;
                }
            }
            
            nextTaskTimeIndex = 0;
            // No window starts later today, so the result is the first window's start one day
            // later.
            return timeList[0].StartTime.AddHours(24);
        }

        public static string TimeSpanStringBetweenTowTime(DateTime lowerTime, DateTime higherTime)
        {
            var timeSpan = higherTime - lowerTime;
            // Only the hour, minute and second components are formatted, so any whole days are
            // dropped; 1 h 5 m 3 s shows as "01:05:03".
            return string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }
}
