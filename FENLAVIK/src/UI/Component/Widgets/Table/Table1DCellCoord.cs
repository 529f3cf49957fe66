/*
 * Immutable row and column pair that compares by value, so two coordinates with the same row and
 * column are equal and hash alike.
 */
using System;
using System.Drawing;
using System.Web.Script.Serialization;
using System.Windows.Forms;

using Point = System.Drawing.Point;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    internal struct Table1DCellCoord:IEquatable<Table1DCellCoord>
    {
        public int Row { get; }
        public int Col { get; }

        public Table1DCellCoord(int row, int col)
        {
            this.Row = row;
            this.Col = col;
        }

        public bool Equals(Table1DCellCoord other)
        => this.Row == other.Row && this.Col == other.Col;

        public override bool Equals(object obj)
        {
            // A null or any other type falls through and yields false.
            if(obj is Table1DCellCoord coord)
                return Equals(coord);
            return false;
        }

        /// <summary>
        /// For example, row 1, col 2 gives 397 XOR 2 = 399.
        /// </summary>
        public override int GetHashCode()
        => (this.Row*397)^this.Col;
        
    }
}
