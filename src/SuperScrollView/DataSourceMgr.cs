namespace SuperScrollView
{
    /// <summary>
    /// The luck-draw reel's data: the coin prizes of LuckDrawRewardCoinsItemController, in order.
    /// </summary>
    public class DataSourceMgr : Singleton<DataSourceMgr>
    {
        public static DataSourceMgr Get
        {
            get { return Instance; }
        }

        public int TotalItemCount
        {
            get { return Singleton<LuckDrawRewardCoinsItemController>.Instance.RewardCoinsDataList.Count; }
        }

        /// <summary>
        /// Null outside the list.
        /// </summary>
        public LuckDrawRewardCoinsModel GetItemDataByIndex(int index)
        {
            var list = Singleton<LuckDrawRewardCoinsItemController>.Instance.RewardCoinsDataList;
            return index >= 0 && index < list.Count ? list[index] : null;
        }
    }
}
