/*
 * Sends game events to every task in TaskManager's list that implements the matching event
 * interface, and skips tasks that do not. The collect methods add up the coins each task returns.
 * Each call reads TaskList afresh, so tasks receive events only after TaskManager.InitTasks has
 * filled the list.
 */
using UnityEngine;

namespace TaskEvent
{
    public class TaskEventDispatcher
    {
        /// <summary>
        /// The value is passed on unchanged; LoginRewardTask reads it as milliseconds since the
        /// epoch.
        /// </summary>
        public static void Login(long utcTime)
        {
            var tasks = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventLogin;
                if( eventTask != null )
                {
                    eventTask.DidLogin(utcTime);
                }
            }
        }

        public static void RegisterGameController( UserCoinManager.GameTypeForCoin gameType, GameSelectionController gameController )
        {
            var tasks = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventRegisterGameController;
                
                if( eventTask != null )
                {
                    eventTask.RegisterGameController(gameType, gameController);
                }
            }
        }
        
        /// <summary>
        /// Called every second by TimeUpdateEventTrigger once TaskManager has started it.
        /// </summary>
        public static void TimeDidUpdate()
        {
            var tasks = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventTimeUpdate;
                if( eventTask != null )
                {
                    eventTask.TimeDidUpdate();
                }
            }
        }

        public static void DidUseHint( UserCoinManager.GameTypeForCoin gameType )
        {
            var tasks = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventUseHint;
                if( eventTask != null )
                {
                    eventTask.DidUseHint(gameType);
                }
            }
        }

        public static void DidPlayVideo()
        {
            var tasks = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventVideoPlay;
                if( eventTask != null )
                {
                    eventTask.VideoDidPlay();
                }
            }
        }
        
        public static void DidPlayGame( UserCoinManager.GameTypeForCoin gameType )
        {
            var tasks = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventGamePlay;
                if( eventTask != null )
                {
                    eventTask.GameDidPlay(gameType);
                }
            }
        }
    
        public static void DidFinishGameStage( UserCoinManager.GameTypeForCoin gameType )
        {
            var tasks = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventGameStageFinish;
                if( eventTask != null )
                {
                    eventTask.GameStageDidFinish(gameType);
                }
            }
        }
        
        /// <summary>
        /// Matches by task_id string; if several tasks share the id, each one collects and the
        /// amounts are added. No match returns 0.
        /// </summary>
        public static int CollectReward( string rewardTaskId )
        {
            var collectReward = 0;
            var taskList = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var baseTask in taskList )
            {
                var eventTask = baseTask as ITaskEventRewardCollect;
                if( eventTask != null )
                {
                    var taskId = baseTask.TaskData.task_id;

                    if( rewardTaskId == taskId )
                    {
                        collectReward += eventTask.CollectReward();
                    }
                }
            }

            return collectReward;
        }
        
        /// <summary>
        /// Collects from every collectible task regardless of id; tasks with nothing waiting add 0.
        /// </summary>
        public static int CollectAllReward()
        {
            var collectReward = 0;
            var taskList = MonoSingleton<TaskManager>.Instance.TaskList;
            foreach( var baseTask in taskList )
            {
                var eventTask = baseTask as ITaskEventRewardCollect;
                if( eventTask != null )
                {
                    collectReward += eventTask.CollectRewardDeeply();
                }
            }

            return collectReward;
        }
        
        /// <summary>
        /// Only tasks that implement ITaskEventTest and have a matching id are forced to complete.
        /// </summary>
        public static void SetTaskComplete( string taskId )
        {
            var tasks = TaskManager.Instance.TaskList;
            foreach( var task in tasks )
            {
                var eventTask = task as ITaskEventTest;
                if( eventTask != null )
                {
                    if( taskId == task.TaskData.task_id )
                    {
                        eventTask.SetTaskComplete();
                    }
                }
            }
        }
    }
}
