/// <summary>
/// The game, kind of play and level a hint is used in; its price depends on them.
/// </summary>
public class HintUsageModel
{
    public UserCoinManager.GameTypeForCoin Game;
    public UserCoinManager.GameplayTypeForCoin GameplayType;
    public int Chapter;
    public int Stage;
    public int Level;
}
