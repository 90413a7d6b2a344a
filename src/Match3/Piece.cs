/*
 * Holds one board piece as grid coordinates plus a type id. Equality compares all three fields,
 * and ToString gives a readable form for logs.
 */
using UnityEngine;
using System;
using Valroren.Analytics;

namespace Match3
{
    [Serializable]
    public class Piece
    {
        public int x;
        public int y;
        public int id;

        public Piece(int x, int y, int id = -2)
        {
            this.x = x;
            this.y = y;
            this.id = id;
        }

        /// <summary>
        /// Both objects must have the exact same runtime type, so a subclass instance never equals
        /// a base Piece even when x, y and id all match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            Piece p = obj as Piece;
            if (p.x == x && p.y == y && p.id == id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            return string.Format("[Piece: x={0}, y={1}, id={2}]", x, y, id);
        }
    }
}
