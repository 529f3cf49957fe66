/*
 * Takes a copy of one input array of a table when the action is built, and later puts that copy on
 * the clipboard under the shared format for the paste action to read.
 */
using FENLAVIK.Models.Data.Table;
using System;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Actions
{
    public class CopyToClipboardTableInputAction : IAction
    {
        private TableModel tableModel;
        private object iNPUT_0;

        public TableModel SourceTable { get; private set; }

        public float[] Data { get; private set; }

        public CopyToClipboardTableInputAction(TableModel sourceTable, ElementType elementType)
        {
            SourceTable = sourceTable ?? throw new ArgumentNullException("Source table is null");

            if (elementType == ElementType.INPUT_0)
            {
                // The copy is made here in the constructor, so edits to the table after
                // construction do not change what Do places on the clipboard.
                Data = new float[SourceTable.Input0.Count()];
                SourceTable.Input0.ToArray().CopyTo(Data, 0);
            }
            else if (elementType == ElementType.INPUT_1)
            {
                Data = new float[SourceTable.Input1.Count()];
                SourceTable.Input1.ToArray().CopyTo(Data, 0);
            }
        }

        public CopyToClipboardTableInputAction(TableModel tableModel, object iNPUT_0)
        {
            this.tableModel = tableModel;
            this.iNPUT_0 = iNPUT_0;
        }

        public void Do()
        {
            // Passing false means the data is not kept on the clipboard once the application
            // exits.
            Clipboard.SetDataObject(new DataObject(Actions.CopyTableInput, Data), false);
        }
    }
}
