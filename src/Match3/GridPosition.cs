namespace Match3
{
    /// <summary>
    /// A cell of the board (column x, row y); equal positions are equal keys.
    /// </summary>
    public struct GridPosition
    {
        public int x;
        public int y;

        public GridPosition(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
