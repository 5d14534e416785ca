public class NullCommonSoundPlayer : ICommonSoundPlayer
{
    public void PlayButtonClickSound() {}
    public void PlayStageSlideSound() {}
}

public class InstanceHolder
{
    public static UserCoinManager CoinManager;
    public static ICommonSoundPlayer CommonSoundPlayer;

    public static void Init()
    {
        CoinManager = new UserCoinManager();
        CommonSoundPlayer = new NullCommonSoundPlayer();
    }
}
