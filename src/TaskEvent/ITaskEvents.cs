namespace TaskEvent
{
    /// <summary>
    /// The events TaskEventDispatcher hands on; a task takes the ones it implements.
    /// </summary>
    public interface ITaskEventLogin
    {
        /// <summary>
        /// loginTime: the server's time, milliseconds since 1970-01-01.
        /// </summary>
        void DidLogin(long loginTime);
    }

    public interface ITaskEventRegisterGameController
    {
        void RegisterGameController(UserCoinManager.GameTypeForCoin gameType, GameSelectionController gameController);
    }

    public interface ITaskEventTimeUpdate
    {
        void TimeDidUpdate();
    }

    public interface ITaskEventUseHint
    {
        void DidUseHint(UserCoinManager.GameTypeForCoin gameType);
    }

    public interface ITaskEventVideoPlay
    {
        void VideoDidPlay();
    }

    public interface ITaskEventGamePlay
    {
        void GameDidPlay(UserCoinManager.GameTypeForCoin gameType);
    }

    public interface ITaskEventGameStageFinish
    {
        void GameStageDidFinish(UserCoinManager.GameTypeForCoin gameType);
    }

    public interface ITaskEventRewardCollect
    {
        /// <summary>
        /// The coins of the waiting reward, 0 when none; the collection is saved.
        /// </summary>
        int CollectReward();

        /// <summary>
        /// The coins of every reward already met, collected at once.
        /// </summary>
        int CollectRewardDeeply();
    }

    /// <summary>
    /// For test screens: meets the current goal at once.
    /// </summary>
    public interface ITaskEventTest
    {
        void SetTaskComplete();
    }
}
