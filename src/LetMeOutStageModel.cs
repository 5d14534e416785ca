/*
 * Plain data for one stage: index, game count, current game and state.
 */
using UnityEngine;

public class LetMeOutStageModel
{
    public int StageIndex;
    public int TotalGames;
    public int CurrentGame;
    public GameCompleteState State;
}
