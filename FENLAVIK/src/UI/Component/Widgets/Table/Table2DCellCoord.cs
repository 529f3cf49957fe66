/*
 * Immutable row and column pair for table cells, where equality and hashing use both coordinates.
 */
namespace FENLAVIK.UI.Component.Widgets.Table
{
	internal struct Table2DCellCoord : System.IEquatable<Table2DCellCoord>
	{
		public int Row { get; }
		public int Col { get; }

		public Table2DCellCoord(int row, int col)
		{
			Row = row;
			Col = col;
		}

		public bool Equals(Table2DCellCoord other)
		{
			return Row == other.Row && Col == other.Col;
		}

		public override bool Equals(object obj)
		{
			return obj is Table2DCellCoord coord && Equals(coord);
		}

		public override int GetHashCode()
		{
			// Multiplication binds before XOR, so row 1, column 2 hashes to 397 ^ 2 = 399.
			return Row * 397 ^ Col;
		}
	}
}
