namespace GiftClient
{
    public class LetMeOutShowLikeSwitcher
    {
        public bool enable;
        public int cleared_level;
    }
}
