/*
 * Builds the task list page and runs reward collection. Start makes one cell per task, from a
 * prefab chosen by task type and cached by name, and gives each cell TaskGetReward. Collecting a
 * positive reward opens the double-reward video view. Its callback then adds the base or doubled
 * coins, animates the coin counter and logs the result. DoubleRewardVideoDidFinish uses the task
 * stored in m_LastGetRewardTask to log rewarded video views.
 */
using SysaVo;
using System;
using System.Collections.Generic;
using TaskEvent;
using UnityEngine;
using UnityEngine.UI;

public class SysaVoTaskView : MonoBehaviour
{
	private void Start()
	{
		this.m_BackButton.onClick.AddListener(this.OnBackClick);
		// The dictionary caches prefabs by name, so each cell type is loaded only once per page.
		this.m_CellPrefabDic = new Dictionary<string, GameObject>();
		this.m_TaskCellList = new List<SysaVoTaskCell>();
		// Cells are added in TaskList order.
		foreach (BaseTask baseTask in MonoSingleton<TaskManager>.Instance.TaskList)
		{
			// The prefab name comes from the task type, e.g. type "Daily" gives
			// "SysaVoDailyTaskCell".
			string cellName = "SysaVo" + baseTask.TaskData.task_type + "TaskCell";
			GameObject cellPrefab;
			// On a miss, TryGetValue leaves cellPrefab null, so the load below runs.
			this.m_CellPrefabDic.TryGetValue(cellName, out cellPrefab);
			if (cellPrefab == null)
			{
				cellPrefab = AssetUtils.GetView(cellName, null, true);
				this.m_CellPrefabDic[cellName] = cellPrefab;
			}
			GameObject cellObject = UnityEngine.Object.Instantiate<GameObject>(cellPrefab);
			// SetParent keeps the world transform by default, so the scale is reset to one
			// afterward.
			cellObject.transform.SetParent(this.m_ScrollContent);
			cellObject.GetComponent<RectTransform>().localScale = Vector3.one;
			SysaVoTaskCell taskCell = cellObject.GetComponent<SysaVoTaskCell>();
			// Each cell gets the same reward handler along with its own task.
			taskCell.SetTask(baseTask, this.TaskGetReward);
			this.m_TaskCellList.Add(taskCell);
		}
		Singleton<EventLogger>.Instance.LogEvent("enter_task_page", string.Empty, string.Empty, null);
		CarPuzzlesBehaviorEventsHelper.LogShowTaskPage();
	}

	private void OnDestroy()
	{
		this.m_BackButton.onClick.RemoveListener(this.OnBackClick);
	}

	private void OnBackClick()
	{
		Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
		WindowManagerV2.CloseView((int)WindowLayerV2.Window);
	}

	private void TaskGetReward(BaseTask task)
	{
		// Only a positive amount opens the double-reward view; zero or less does nothing.
		int reward = TaskEventDispatcher.CollectReward(task.TaskData.task_id);
		if (reward > 0)
		{
			// Stored so the video-finish log can name the task, since that callback has no task
			// parameter.
			this.m_LastGetRewardTask = task;
			Singleton<EventLogger>.Instance.LogEvent("show_task_reward_double_page", "from", task.TaskData.task_id, null);
			CarPuzzlesBehaviorEventsHelper.LogShowDoubleRewardPage(task.TaskData.task_id);
			// Automatic coin updates are paused until the callback has added the coins, so the
			// counter can animate up to the new total.
			this.m_CoinView.ShouldUpdateCoinValueAuto = false;
			VideoDoubleRewardView.ShowVideoAddCoinsView(reward, delegate(bool success)
			{
				int finalReward;
				if (success)
				{
					// A reward of 30 becomes 60 if the video succeeds, and stays 30 on close.
					finalReward = reward * 2;
				}
				else
				{
					finalReward = reward;
				}
				// For task "t1" with 60 coins, the data string is "tast_t1_60".
				string data = string.Format("tast_{0}_{1}", task.TaskData.task_id, finalReward);
				// Coins are added only here, after the player has chosen in the view.
				InstanceHolder.CoinManager.IncreaseCoins(finalReward, data);
				this.m_CoinView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
				// Automatic updates are turned back on only after the animation starts.
				this.m_CoinView.ShouldUpdateCoinValueAuto = true;
				Singleton<EventLogger>.Instance.LogEvent("get_task_reward", "from", task.TaskData.task_id + "_" + finalReward, null);
				CarPuzzlesBehaviorEventsHelper.LogGetTaskReward(task.TaskData.task_id, finalReward, InstanceHolder.CoinManager.Coins);
			}, this.DoubleRewardVideoDidFinish, "task_double_reward", task.TaskData.task_id + "_close", task.TaskData.task_id + "_double_reward ");
		}
	}

	/// <summary>
	/// Logs only when the ad reported a reward. The key is built from the current user's ut value,
	/// and the value from the last task id, the platform and the placement.
	/// </summary>
	private void DoubleRewardVideoDidFinish(GiftVideoAds.GiftVideoAdType platform, string placementId, bool hasReward)
	{
		if (hasReward)
		{
			string key = string.Format("{0}_keyinfo", Singleton<GiftClient.GiftUserInfoCache>.Instance.CurrentUser.ut);
			string value = string.Format("{0}_double_reward_{1}_{2}", this.m_LastGetRewardTask.TaskData.task_id, platform, placementId);
			Singleton<EventLogger>.Instance.LogEvent("watch_video_two", key, value, null);
		}
	}

	[SerializeField]
	private Button m_BackButton;

	[SerializeField]
	private RectTransform m_ScrollContent;

	[SerializeField]
	private CoinIconView m_CoinView;

	/// <summary>
	/// Maps a prefab name to its loaded prefab; it is created in Start.
	/// </summary>
	private Dictionary<string, GameObject> m_CellPrefabDic;

	/// <summary>
	/// Holds every cell created in Start.
	/// </summary>
	private List<SysaVoTaskCell> m_TaskCellList;

	/// <summary>
	/// Set in TaskGetReward and read when the video finishes.
	/// </summary>
	private BaseTask m_LastGetRewardTask;
}
