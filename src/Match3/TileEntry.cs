using System;

namespace Match3
{
    /// <summary>
    /// One cell of a stage's 11 by 9 board, by column x and row y.
    /// </summary>
    [Serializable]
    public class TileEntry
    {
        public int x;
        public int y;

        public TileEntry(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
