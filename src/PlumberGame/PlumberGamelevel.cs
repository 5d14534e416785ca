namespace PlumberGame
{
    /// <summary>
    /// A Plumber level by chapter, stage and level; (0, -1, -1) is the guide's level.
    /// </summary>
    public class PlumberGamelevel
    {
        public int chapter;
        public int stage;
        public int level;

        public PlumberGamelevel(int chapter, int stage, int level)
        {
            this.chapter = chapter;
            this.stage = stage;
            this.level = level;
        }
    }
}
