namespace PlumberGame
{
    /// <summary>
    /// Two openings of a piece joined by one channel, as turned on the board: 0 faces the next row
    /// (drawn above), 1 the left, 2 the row before, 3 the right. a and b are equal for the single
    /// opening of a source or an exit. Color is the colour of the water the last trace sent
    /// through it, 0 for none.
    /// </summary>
    public class Outlet
    {
        public int a;
        public int b;
        public bool accupy;
        public int Color;

        public Outlet(int a, int b)
        {
            this.a = a;
            this.b = b;
        }

        public bool IsOneOfOutlet(int outlet)
        {
            return outlet == a || outlet == b;
        }

        public int oppositeOutlet(int outlet)
        {
            return outlet == a ? b : a;
        }
    }
}
