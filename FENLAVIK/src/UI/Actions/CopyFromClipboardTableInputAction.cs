/*
 * Pastes a float array from the clipboard into one element of the destination table, reading the
 * custom format that the copy action writes.
 */
using FENLAVIK.Models.Data.Table;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Actions
{
    public class CopyFromClipboardTableInputAction : IAction
    {
        public TableModel DestinationTable { get; private set; }

        public ElementType ElementType { get; private set; }

        public float[] Data { get; private set; }

        public CopyFromClipboardTableInputAction(TableModel destinationTable, ElementType elementType)
        {
            DestinationTable = destinationTable ?? throw new ArgumentNullException("Source table is null");
            ElementType = elementType;
        }

        public void Do()
        {
            var dataObject = Clipboard.GetDataObject();
            // Nothing happens when the clipboard is empty or holds only other formats.
            if (dataObject != null && dataObject.GetDataPresent(Actions.CopyTableInput))
            {
                // If the format is present but its data is not a float array, the as-cast yields
                // null and null is what SetTableElement receives.
                DestinationTable.SetTableElement(ElementType, dataObject.GetData(Actions.CopyTableInput) as float[]);
            }
        }
    }
}
