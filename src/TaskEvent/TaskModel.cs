/*
 * Plain data classes shared by the tasks: TaskModel is the state shown to observers, and
 * TaskChangedModel wraps it for the completion callback.
 */
using System;
using UnityEngine;

namespace TaskEvent
{
    public class TaskModel
    {
        public TaskType task_type;
        public TaskCompleteStatu task_statu;
        public string task_id;
        public int task_reward;
        public string task_name;
        public int max_complete_count;
        public int did_complete_count;
        public string count_down_time;    //readable string
        public string task_flag;
        public string progress_remind;
    }

    public class DailyTaskTimeModel
    {
        public DateTime StartTime;
        public DateTime EndTime;
    }

    public class TaskChangedModel
    {
        public string task_date;
        /// <summary>
        /// Holds the step index for daily tasks and the finished-stage count for stage tasks.
        /// </summary>
        public int task_index;
        public TaskModel task_model;
    }
}
