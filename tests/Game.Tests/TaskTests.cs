using System;
using System.Globalization;
using System.Threading;
using ConnectGame;
using GameServerStandIn;
using PlumberGame;
using TaskEvent;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// The tasks (TaskEvent): made at the start, moved by play, hints and videos, paid on the task
/// page; and their rules through TaskEventDispatcher.
/// </summary>
public class TaskTests
{
    private static void StartToHome()
    {
        new GameObject("GameSetup").AddComponent<GameSetup>();
        Assert.True(Player.RunUntil(() => WindowManagerV2.GetTopView() != null && WindowManagerV2.GetTopView().Name == "SliderCarHomeView", 2000));
    }

    private static BaseTask Task(string id)
    {
        // The result is null for an unknown id, so the callers' TaskData reads would throw.
        return MonoSingleton<TaskManager>.Instance.TaskList.Find(t => t.TaskData.task_id == id);
    }

    private static Transform Row(string taskName)
    {
        foreach (SysaVoTaskCell cell in GameObject.Find("SysaVoTaskView").GetComponentsInChildren<SysaVoTaskCell>())
        {
            // Rows are matched by their shown name, so a renamed task is not found.
            if (cell.transform.Find("Name").GetComponent<Text>().text == taskName)
            {
                return cell.transform;
            }
        }
        return null;
    }

    /// <summary>Taps a row's collect button and answers the double-reward offer.</summary>
    private static void Collect(string taskName, bool watchVideo)
    {
        Row(taskName).Find("UnreceiveReward/GetRewardButton").GetComponent<Button>().onClick.Invoke();
        GameObject offer = GameObject.Find("VideoDoubleRewardView");
        Assert.NotNull(offer);
        Player.Frames(2);
        offer.transform.Find(watchVideo ? "Container/PlayButton" : "Container/CloseButton").GetComponent<Button>().onClick.Invoke();
        // The offer compares equal to null once it is destroyed.
        Assert.True(Player.RunUntil(() => offer == null, 600));
        Player.Frames(60);
    }

    private static long Milliseconds(DateTime localTime)
    {
        // DateTime.Now has Local kind, so the device's UTC offset is applied before the
        // milliseconds are taken.
        return new DateTimeOffset(localTime).ToUnixTimeMilliseconds();
    }

    private static LoginRewardTask AddLoginReward(string id, string rewards, string windows)
    {
        LoginRewardTask task = new LoginRewardTask();
        // task_reward and task_time are comma lists with one entry per window, for example "20,30"
        // with two windows.
        task.ParseData(new TaskLocalDataModel { task_id = id, task_name = id, task_reward = rewards, task_time = windows });
        MonoSingleton<TaskManager>.Instance.TaskList.Add(task);
        return task;
    }

    [Fact]
    public void AfterTheStartPassingLevelsAndUsingAHintMoveTheTaskCounts()
    {
        // The Plumber start makes the tasks; a hint and a pass move their counts.
        string data = TestWorld.Fresh();
        Start<TestGameMain>("PlumberGamingView");
        // The start makes eight tasks.
        Assert.Equal(8, MonoSingleton<TaskManager>.Instance.TaskList.Count);
        Assert.Equal(TaskCompleteStatu.uncomplete, Task("daily_play_games").TaskData.task_statu);

        HintDataManager.Instance.AddFreeHints(1);
        GameObject plumber = GameObject.Find("PlumberGamingView");
        plumber.transform.Find("hintButton").GetComponent<Button>().onClick.Invoke();
        Player.Frames(30);
        // Each turn ends (0.1 s) before the next tap, as a player taps.
        SolvePlumber(plumber, framesBetweenTaps: 10);
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameClearanceView") != null));

        // The Connect start, on the same saved data, makes them again and its pass moves them on.
        TestWorld.Fresh(data);
        DrawSolution(Start<LoadingDate>("ConnectGamingView").GetComponent<ConnectGamingView>().Gamearea, keepFirstBlockPerIndex: true);
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameClearanceView") != null));

        // Two games of two types meet both tiers. One pass finishes no stage, so the stage task
        // stays at 0.
        Assert.Equal(2, Task("daily_play_games").TaskData.did_complete_count);
        Assert.Equal(TaskCompleteStatu.unreceived, Task("daily_play_games").TaskData.task_statu);
        Assert.Equal(2, Task("daily_play_game_types").TaskData.did_complete_count);
        Assert.Equal(TaskCompleteStatu.unreceived, Task("daily_play_game_types").TaskData.task_statu);
        Assert.Equal(1, Task("daily_use_hints").TaskData.did_complete_count);
        Assert.Equal(0, Task("stage_finish_plumber").TaskData.did_complete_count);
        Assert.True(MonoSingleton<TaskManager>.Instance.TaskCompletion);
    }

    [Fact]
    public void ASignInHandsTheTasksTheServersRewardsAndThenItsTime()
    {
        TestWorld.Fresh();
        ServerSettings settings = new ServerSettings();
        // The server's rewards replace the first tiers. The task for hints pays 15, and the others
        // keep 10.
        settings.task_rewards["daily_use_hints"] = "15,35";
        Environment.SetEnvironmentVariable("GIFT_SERVER_URL", Server.Start(0, settings));
        try
        {
            new GameObject("GameSetup").AddComponent<GameSetup>();
            Assert.True(Player.RunUntil(() =>
            {
                // The sign-in answers on another thread, so each frame waits 2 ms of real time;
                // 3000 frames give it at least 6 s.
                Thread.Sleep(2);
                return MonoSingleton<TaskManager>.Instance.TaskList.Count > 0;
            }, 3000));
        }
        finally
        {
            Server.Stop();
            // The variable is cleared so later tests start offline.
            Environment.SetEnvironmentVariable("GIFT_SERVER_URL", null);
        }

        Assert.Equal(15, Task("daily_use_hints").TaskData.task_reward);
        Assert.Equal(10, Task("daily_play_games").TaskData.task_reward);
        // The login reached the login-reward task, which keeps the server's time.
        DateTime login = DateTime.Parse(PlayerPrefs.GetString("login_reward_Daily_Time_Limit_Last_Login_Date_Key", ""));
        // The saved login time must be within a minute of now.
        Assert.True(Math.Abs((DateTime.Now - login).TotalMinutes) < 1);
    }

    [Fact]
    public void AMetTaskCollectedOnTheTaskPagePaysOnceAndTwiceWithTheVideo()
    {
        TestWorld.Fresh();
        StartToHome();
        TaskEventDispatcher.DidUseHint(UserCoinManager.GameTypeForCoin.Plumber);
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.Plumber);
        int coins = InstanceHolder.CoinManager.Coins;

        WindowManagerV2.ShowView("SysaVoTaskView");
        Player.Frames(2);
        Assert.Equal(8, GameObject.Find("SysaVoTaskView").GetComponentsInChildren<SysaVoTaskCell>().Length);
        Assert.True(Row("Use Hints").Find("UnreceiveReward").gameObject.activeSelf);
        // One hint meets the first tier, which needs 1.
        Assert.Equal("1/1", Row("Use Hints").Find("Accumulation/ProgressText").GetComponent<Text>().text);

        Collect("Use Hints", false);
        // Declining the video pays the plain 10.
        Assert.Equal(coins + 10, InstanceHolder.CoinManager.Coins);
        Assert.False(Row("Use Hints").Find("UnreceiveReward").gameObject.activeSelf);
        Assert.Equal("Use 3 hints today", Row("Use Hints").Find("Accumulation/Condition").GetComponent<Text>().text);
        // Tapping a collected row neither opens the offer again nor pays.
        Row("Use Hints").GetComponent<Button>().onClick.Invoke();
        Assert.Null(GameObject.Find("VideoDoubleRewardView"));
        Assert.Equal(coins + 10, InstanceHolder.CoinManager.Coins);

        Collect("Play Games", true);
        // The video doubles the 10 to 20.
        Assert.Equal(coins + 10 + 20, InstanceHolder.CoinManager.Coins);
        Assert.Equal(coins + 30, int.Parse(GameObject.Find("SysaVoTaskView").transform.Find("Top/CoinIconView/CoinText").GetComponent<Text>().text));
        // The double-reward video counts as a watched video.
        Assert.Equal(1, Task("daily_watch_videos").TaskData.did_complete_count);
    }

    [Fact]
    public void TheNextDayTheDailyCountsStartAgain()
    {
        string saves = TestWorld.Fresh();
        StartToHome();
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.LineLink);
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.LineLink);
        TaskEventDispatcher.DidUseHint(UserCoinManager.GameTypeForCoin.LineLink);
        Assert.Equal(10, TaskEventDispatcher.CollectReward("daily_play_games"));

        // The next launch is a day later: the saved start day of every daily task is yesterday.
        foreach (string id in new[] { "daily_play_games", "daily_play_game_types", "daily_use_hints" })
        {
            // DateTime.ToString writes the date in the current culture.
            PlayerPrefs.SetString(id + "_Daily_Accumulation_Task_Start_Time_Key", DateTime.Today.AddDays(-1).ToString());
        }
        TestWorld.Fresh();
        Player.DataPath = saves;
        StartToHome();

        Assert.Equal(0, Task("daily_play_games").TaskData.did_complete_count);
        // The new day puts the task back on its first tier, which needs 1.
        Assert.Equal(1, Task("daily_play_games").TaskData.max_complete_count);
        Assert.Equal(0, Task("daily_play_game_types").TaskData.did_complete_count);
        // A met tier not yet collected holds its day until it is collected.
        Assert.Equal(TaskCompleteStatu.unreceived, Task("daily_use_hints").TaskData.task_statu);
        // The held tier still pays its 10, while the new day's count stays at 0.
        Assert.Equal(10, TaskEventDispatcher.CollectReward("daily_use_hints"));
        Assert.Equal(0, Task("daily_use_hints").TaskData.did_complete_count);
    }

    [Fact]
    public void DailyTiersMeetInTurnPayTheirOwnRewardsAndEndCollectedUntilTomorrow()
    {
        TestWorld.Fresh();
        // Sent before the tasks exist: it reaches none.
        TaskEventDispatcher.DidPlayVideo();
        MonoSingleton<TaskManager>.Instance.InitTasks();
        BaseTask videos = Task("daily_watch_videos");
        Assert.Equal(0, videos.TaskData.did_complete_count);

        for (int i = 0; i < 3; i++)
        {
            TaskEventDispatcher.DidPlayVideo();
        }
        Assert.Equal(TaskCompleteStatu.unreceived, videos.TaskData.task_statu);
        // Three videos meet tiers paying 20 and then 40. The fifth video meets the last tier,
        // which pays 60, and the task ends received with a countdown.
        Assert.Equal(20, TaskEventDispatcher.CollectReward("daily_watch_videos"));
        // Three videos meet the second tier too.
        Assert.Equal(TaskCompleteStatu.unreceived, videos.TaskData.task_statu);
        Assert.Equal(3, videos.TaskData.max_complete_count);
        Assert.Equal(40, TaskEventDispatcher.CollectReward("daily_watch_videos"));
        Assert.Equal(TaskCompleteStatu.uncomplete, videos.TaskData.task_statu);
        Assert.Equal(0, TaskEventDispatcher.CollectReward("daily_watch_videos"));

        TaskEventDispatcher.DidPlayVideo();
        TaskEventDispatcher.DidPlayVideo();
        Assert.Equal(60, TaskEventDispatcher.CollectReward("daily_watch_videos"));
        Assert.Equal(TaskCompleteStatu.received, videos.TaskData.task_statu);
        Assert.NotEqual("", videos.TaskData.count_down_time);

        // Game types count each game once; hints of any game count.
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.Plumber);
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.Plumber);
        Assert.Equal(TaskCompleteStatu.uncomplete, Task("daily_play_game_types").TaskData.task_statu);
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.SliderCar);
        Assert.Equal(TaskCompleteStatu.unreceived, Task("daily_play_game_types").TaskData.task_statu);
        TaskEventDispatcher.DidUseHint(UserCoinManager.GameTypeForCoin.SliderCar);
        TaskEventDispatcher.DidUseHint(UserCoinManager.GameTypeForCoin.LineLink);
        TaskEventDispatcher.DidUseHint(UserCoinManager.GameTypeForCoin.Plumber);
        // Each collect pays one met tier: hints 10 then 30, game types 20, games 10 then 20.
        Assert.Equal(90, TaskEventDispatcher.CollectReward("daily_use_hints") + TaskEventDispatcher.CollectReward("daily_use_hints")
            + TaskEventDispatcher.CollectReward("daily_play_game_types") + TaskEventDispatcher.CollectReward("daily_play_games") + TaskEventDispatcher.CollectReward("daily_play_games"));

        // The collected tiers are saved: a new start finds them.
        Player.Reset();
        MonoSingleton<TaskManager>.Instance.InitTasks();
        Assert.Equal(TaskCompleteStatu.received, Task("daily_watch_videos").TaskData.task_statu);
        Assert.Equal(3, Task("daily_use_hints").TaskData.did_complete_count);
        Assert.Equal(TaskCompleteStatu.received, Task("daily_use_hints").TaskData.task_statu);
    }

    [Fact]
    public void AFinishedStagePaysOnceAndAllStagesFinishedEndTheTask()
    {
        TestWorld.Fresh();
        MonoSingleton<TaskManager>.Instance.InitTasks();
        BaseTask plumber = Task("stage_finish_plumber");
        // The registered progress manager gives Plumber its stages.
        TaskEventDispatcher.RegisterGameController(UserCoinManager.GameTypeForCoin.Plumber, PlumberGameProgressManager.Instance);

        // A Line Link stage leaves Plumber's task alone but meets the Line Link task, which pays
        // at the line below.
        TaskEventDispatcher.DidFinishGameStage(UserCoinManager.GameTypeForCoin.LineLink);
        Assert.Equal(TaskCompleteStatu.uncomplete, plumber.TaskData.task_statu);
        TaskEventDispatcher.DidFinishGameStage(UserCoinManager.GameTypeForCoin.Plumber);
        Assert.Equal(TaskCompleteStatu.unreceived, plumber.TaskData.task_statu);
        Assert.Equal(50, TaskEventDispatcher.CollectReward("stage_finish_plumber"));
        Assert.Equal(0, TaskEventDispatcher.CollectReward("stage_finish_plumber"));
        // After a paid stage, the task waits for the next stage.
        Assert.Equal(TaskCompleteStatu.uncomplete, plumber.TaskData.task_statu);
        Assert.Equal(50, TaskEventDispatcher.CollectReward("stage_finish_line_link"));

        // Plumber has two stages: the second one finished and paid ends the task.
        TaskEventDispatcher.DidFinishGameStage(UserCoinManager.GameTypeForCoin.Plumber);
        Assert.Equal(50, TaskEventDispatcher.CollectReward("stage_finish_plumber"));
        Assert.Equal(TaskCompleteStatu.received, plumber.TaskData.task_statu);
        Assert.Equal(0, TaskEventDispatcher.CollectReward("stage_finish_plumber"));
    }

    [Fact]
    public void TheLoginRewardOpensOncePerWindowWhenTheClockAgreesWithTheServer()
    {
        TestWorld.Fresh();
        // Collected last in the first window (at midnight); the second window runs the rest of the day.
        PlayerPrefs.SetString("login_Daily_Time_Limit_Last_Get_Reward_Time_Key", DateTime.Today.ToString());
        LoginRewardTask login = AddLoginReward("login", "20,30", "00:00:00-00:00:00,00:00:01-23:59:59");
        LoginRewardTask later = AddLoginReward("later", "40", "23:59:59-23:59:59");

        // The device clock three hours off the server's: nothing opens.
        TaskEventDispatcher.Login(Milliseconds(DateTime.Now.AddHours(-3)));
        TaskEventDispatcher.TimeDidUpdate();
        Assert.Equal(TaskCompleteStatu.uncomplete, login.TaskData.task_statu);
        // Nor a day and 30 minutes off.
        TaskEventDispatcher.Login(Milliseconds(DateTime.Now.AddDays(-1).AddMinutes(-30)));
        TaskEventDispatcher.TimeDidUpdate();
        Assert.Equal(TaskCompleteStatu.uncomplete, login.TaskData.task_statu);

        TaskEventDispatcher.Login(Milliseconds(DateTime.Now));
        TaskEventDispatcher.TimeDidUpdate();
        Assert.Equal(TaskCompleteStatu.unreceived, login.TaskData.task_statu);
        Assert.Equal(30, login.TaskData.task_reward);
        Assert.Equal(30, TaskEventDispatcher.CollectReward("login"));
        Assert.Equal(0, TaskEventDispatcher.CollectReward("login"));
        // Next: tomorrow's first window.
        Assert.Equal(TaskCompleteStatu.uncomplete, login.TaskData.task_statu);
        // After the collect, the next window is tomorrow's first window, which pays 20.
        Assert.Equal(20, login.TaskData.task_reward);

        // A window still to come shows its reward and the time until it opens.
        Assert.Equal(TaskCompleteStatu.uncomplete, later.TaskData.task_statu);
        // 86399 s is 23:59:59 today; the countdown must be within 5 s of that.
        TimeSpan wait = DateTime.Today.AddSeconds(86399) - DateTime.Now;
        Assert.True(Math.Abs((TimeSpan.Parse(later.TaskData.count_down_time) - wait).TotalSeconds) < 5);
        Assert.Equal(0, TaskEventDispatcher.CollectReward("later"));
    }

    [Fact]
    public void ACollectedLoginRewardStaysCollectedAfterTheDeviceLanguageChanges()
    {
        TestWorld.Fresh();
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // de-DE writes the day before the month, and en-US reads the month first; the collect
            // must survive the switch.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            AddLoginReward("login", "20", "00:00:00-23:59:59");
            TaskEventDispatcher.Login(Milliseconds(DateTime.Now));
            TaskEventDispatcher.TimeDidUpdate();
            Assert.Equal(20, TaskEventDispatcher.CollectReward("login"));

            // The next start reads the saved times under another language.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            MonoSingleton<TaskManager>.Instance.TaskList.Clear();
            LoginRewardTask login = AddLoginReward("login", "20", "00:00:00-23:59:59");
            TaskEventDispatcher.Login(Milliseconds(DateTime.Now));
            TaskEventDispatcher.TimeDidUpdate();
            Assert.Equal(TaskCompleteStatu.uncomplete, login.TaskData.task_statu);
        }
        finally
        {
            // The culture is restored so later tests run under the culture they started with.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
