/*
 * Describes a change to one cell of a table: which array changed, its X and Y indices and the new
 * value, read-only once constructed.
 */
namespace FENLAVIK.Models.Events
{
    public class TableDataChangedEventArgs
    {
        public TableDataChangedEventArgs(TableModel.ElementType elem, int x, int y, float value)
        {
            indexX = x;
            indexY = y;
            this.value = value;
            this.elem = elem;
        }

        public int indexX { get; protected set; }
        public int indexY { get; protected set; }

        public float value { get; protected set; }

        public TableModel.ElementType elem { get; protected set; }

    }
}
