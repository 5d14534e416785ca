/*
 * Runs a daily task of ordered steps over one running count: task_condition gives the count each
 * step needs, and task_reward gives the reward of each step. ParseData builds TaskData, loads the
 * stored start day and step index, and decides whether yesterday's progress carries over.
 * SetTaskData then maps the count and index onto progress, status, reward and countdown.
 * Subclasses keep the count through the three virtual hooks, and stored values are keyed by task
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskEvent
{
    public class DailyAccumulationTask : BaseTask
    {
        #region data keys
        const string s_TaskStartTimeKey = "Daily_Accumulation_Task_Start_Time_Key";
        protected const string s_TaskIndexKey = "Daily_Accumulation_Task_Index_Key";
        protected const string s_TaskAccumulationCountKey = "Daily_Accumulation_Task_Game_Count_Key";
        #endregion

        #region constant data
        protected DateTime m_TaskStartTime;
        protected int m_TaskIndex;
        /// <summary>
        /// These are thresholds on one running count: with "3,5,10" and a count of 6, steps 0 and 1
        /// are reached and step 2 needs 10.
        /// </summary>
        List<int> m_AccumulateList;
        /// <summary>
        /// This list may be shorter than the step list; SetTaskData then reuses its last entry.
        /// </summary>
        List<int> m_TaskRewardList;
        #endregion

        public DailyAccumulationTask() { }

        /// <summary>
        /// The base hooks store nothing and report 0; subclasses keep the real count.
        /// </summary>
        protected virtual void StoreAccumulationCount()
        {
        }

        protected virtual void ResetAccumulatonCount()
        {
        }

        protected virtual int GetAccumulationCount()
        {
            return 0;
        }

        public override void ParseData(TaskLocalDataModel dataModel)
        {
            // Created first, since DailyTaskStoreParamKey builds every storage key from task_id.
            TaskData = new TaskModel();
            TaskData.task_id = dataModel.task_id;
            TaskData.task_name = dataModel.task_name;
            TaskData.task_flag = dataModel.task_flag;
            TaskData.progress_remind = dataModel.progress_remind;
            TaskData.task_type = TaskType.Daily;
            m_AccumulateList = new List<int>();
            // A piece that is not an integer makes Convert.ToInt32 throw FormatException.
            string[] accumulateStrList = dataModel.task_condition.Split(new char[]{','});
            foreach(string accumulate in accumulateStrList)
            {
                m_AccumulateList.Add(System.Convert.ToInt32(accumulate));
            }

            m_TaskRewardList = new List<int>();
            string[] taskRewardList = dataModel.task_reward.Split(new char[]{','});
            foreach(string reward in taskRewardList)
            {
                m_TaskRewardList.Add(System.Convert.ToInt32(reward));
            }


            string startTime = AdvancedPlayerPrefs.GetValue<string>(DailyTaskStoreParamKey(s_TaskStartTimeKey), string.Empty);
            if(String.IsNullOrEmpty(startTime))
            {
                // Stored in the sortable "s" format so that DateTime.Parse can read it back.
                startTime = DateTime.Today.ToString("s");
                AdvancedPlayerPrefs.Save(DailyTaskStoreParamKey(s_TaskStartTimeKey), startTime);
            }
            m_TaskStartTime = DateTime.Parse(startTime);

            m_TaskIndex = AdvancedPlayerPrefs.GetValue(DailyTaskStoreParamKey(s_TaskIndexKey), 0);

            // The whole date is compared, so a start on the 5th seen again on the 5th of a later
            // month counts as a new day.
            if(m_TaskStartTime.Date != DateTime.Today)
            {
                //the accumulation condition has not be meeted, start new task.
                int curAccumulateCondition = -1;
                // A value of -1 means every step was claimed, which starts a new task. Otherwise
                // only an unreached step is dropped, while a reached but unclaimed step keeps the
                // old day so its reward can still be collected, for example index 1 of "3,5,10"
                // with a count of 6.
                if(m_TaskIndex < m_AccumulateList.Count)
                {
                    curAccumulateCondition = m_AccumulateList[m_TaskIndex];
                }
                bool shouldStartNewTask = curAccumulateCondition < 0 || GetAccumulationCount() < curAccumulateCondition;
                if(shouldStartNewTask)
                {
                    StartNewTask();
                }
            }

            SetTaskData();
            SendStatusChangedMessageToObserver();
        }

        /// <summary>
        /// Resets the day, the index and the count together and stores each, so a restart sees the
        /// same new task.
        /// </summary>
        protected void StartNewTask()
        {
            m_TaskStartTime = DateTime.Today;
            AdvancedPlayerPrefs.Save(DailyTaskStoreParamKey(s_TaskStartTimeKey), m_TaskStartTime.ToString("s"));
            m_TaskIndex = 0;
            AdvancedPlayerPrefs.Save(DailyTaskStoreParamKey(s_TaskIndexKey), m_TaskIndex);
            ResetAccumulatonCount();
        }

        protected void SetTaskData()
        {
            // The count carries across steps: with "3,5,10", a count of 4 and index 1, progress
            // reads 4 / 5.
            TaskData.did_complete_count = GetAccumulationCount();
            if(m_TaskIndex < m_AccumulateList.Count)
            {
                TaskData.max_complete_count = m_AccumulateList[m_TaskIndex];
                if(TaskData.did_complete_count >= TaskData.max_complete_count)
                {
                    TaskData.task_statu = TaskCompleteStatu.unreceived;

                    // Fires on every call that finds the step reached, not only the first.
                    if(TaskCompleteObserver != null)
                    {
                        TaskChangedModel model = new TaskChangedModel();
                        model.task_model = TaskData;
                        model.task_index = m_TaskIndex;
                        model.task_date = m_TaskStartTime.ToShortDateString();
                        TaskCompleteObserver.TaskComplete(model);
                    }
                }
                else
                {
                    TaskData.task_statu = TaskCompleteStatu.uncomplete;
                }

                if(m_TaskIndex < m_TaskRewardList.Count)
                {
                    TaskData.task_reward = m_TaskRewardList[m_TaskIndex];
                }
                else
                {
                    TaskData.task_reward = m_TaskRewardList[m_TaskRewardList.Count - 1];
                }

                TaskData.count_down_time = string.Empty;
            }
            else
            {
                // All steps are claimed, so the task shows the last threshold, the first reward
                // and the time left until midnight.
                TaskData.max_complete_count = m_AccumulateList[m_AccumulateList.Count - 1];
                TaskData.task_statu = TaskCompleteStatu.received;
                TaskData.task_reward = m_TaskRewardList[0];
                TaskData.count_down_time = TaskDataHelper.TimeSpanStringBetweenTowTime(DateTime.Now, DateTime.Today.AddHours(24));
            }
        }

        protected string DailyTaskStoreParamKey(string keySuffix)
        {
            return TaskData.task_id + "_" + keySuffix;
        }
    }
}
