/*
 * A test screen that builds the tasks on Start, binds each prepared cell to the task at the same
 * index, keeps the scroll content height equal to the grid's preferred height, and offers button
 * handlers that raise dispatcher events for specific game types.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaskEvent;

public class TaskTestView : MonoBehaviour
{
    [SerializeField]
    private List<TaskEventInfoCell> m_CellList;
    [SerializeField]
    private RectTransform m_ScrollContentRect;
    [SerializeField]
    private GridLayoutGroup m_GridLayoutGroup;
    
    // Use this for initialization
    void Start()
    {
        // InitTasks may only be called once, so this view has to be its only caller.
        TaskManager.Instance.InitTasks();

        // The cell list must not be longer than TaskList, or the index lookup below throws.
        for( var i=0; i<m_CellList.Count; i++ )
        {
            var cell = m_CellList[i];
            cell.SetTaskEvent(TaskManager.Instance.TaskList[i]);
        }
    }

    void Update()
    {
        // Runs every frame but assigns only when the heights differ, so the layout is not changed
        // needlessly.
        if( m_ScrollContentRect.sizeDelta.y != m_GridLayoutGroup.preferredHeight )
        {
            m_ScrollContentRect.sizeDelta = new Vector2(m_ScrollContentRect.sizeDelta.x, m_GridLayoutGroup.preferredHeight);
        }
    }
    
    public void UseHint()
    {
        TaskEventDispatcher.DidUseHint(UserCoinManager.GameTypeForCoin.Letmeout);
    }

    public void PlayVideo()
    {
        TaskEventDispatcher.DidPlayVideo();
    }

    public void CollectAll()
    {
        // The returned total is discarded; cells update through their status notifications.
        TaskEventDispatcher.CollectAllReward();
    }

    public void PlayLetMeOut()
    {
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.Letmeout);
    }
    
    public void PlayRoadBuild()
    {
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.Plumber);
    }
    
    public void PlayRoadFill()
    {
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.Fill);
    }
    
    public void PlayNumCargo()
    {
        TaskEventDispatcher.DidPlayGame(UserCoinManager.GameTypeForCoin.Number);
    }
    
    public void StageLetMeOut()
    {
        TaskEventDispatcher.DidFinishGameStage(UserCoinManager.GameTypeForCoin.Letmeout);
    }
    
    public void StageRoadBuild()
    {
        TaskEventDispatcher.DidFinishGameStage(UserCoinManager.GameTypeForCoin.Plumber);
    }
    
    public void StageRoadFill()
    {
        TaskEventDispatcher.DidFinishGameStage(UserCoinManager.GameTypeForCoin.Fill);
    }
    
    public void StageNumCargo()
    {
        TaskEventDispatcher.DidFinishGameStage(UserCoinManager.GameTypeForCoin.Number);
    }
}
