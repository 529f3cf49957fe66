/*
 * Describes cell edits for table change events. TableValueChange holds one edit's row, column, old
 * value and new value, settable only in its constructor. TableValuesChangedEventArgs carries a
 * list of such edits, built from one edit, parallel arrays or an existing list. TableCache hands
 * its pending list to the list constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    public class TableValueChange<T>
    {
        public int Row { get; private set; }
        public int Column { get; private set; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }

        public TableValueChange(int row, int column, T oldValue, T newValue)
        {
            Row = row;
            Column = column;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    public class TableValuesChangedEventArgs<T>
    {
        public List<TableValueChange<T>> Values { get; private set; } = new List<TableValueChange<T>>();

        public TableValuesChangedEventArgs(int row, int column, T oldValue, T newValue)
        {
            Values.Add(new TableValueChange<T>(row, column, oldValue, newValue));
        }

        public TableValuesChangedEventArgs(int count, int[] rows, int[] columns, T[] oldValues, T[] newValues)
        {
            // The loop length comes from rows; columns, oldValues and newValues must each have at
            // least that many entries, or indexing throws.
            for (int i = 0; i < rows.Count(); i++)
            {
                Values.Add(new TableValueChange<T>(rows[i], columns[i], oldValues[i], newValues[i]));
            }
        }

        public TableValuesChangedEventArgs(TableValueChange<T> value)
        {
            Values.Add(value);
        }

        public TableValuesChangedEventArgs(List<TableValueChange<T>> values)
        {
            // Copies the entries, so the caller may clear its own list after raising the event.
            Values.AddRange(values);
        }
    }
}
