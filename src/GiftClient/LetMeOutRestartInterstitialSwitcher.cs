/*
 * Plain data holder of an enable flag, a game level limit and a display order string.
 */
namespace GiftClient
{
    public class LetMeOutRestartInterstitialSwitcher
    {
        public bool enable;
        public int game_level_limit;
        public string display_order;
    }
}
