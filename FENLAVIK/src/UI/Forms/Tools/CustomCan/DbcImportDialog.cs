/*
 * Shows a modal checkbox tree of DBC messages, one node per message with one child node per
 * signal, each node's Tag holding its Message or Signal. The AfterCheck handler keeps the two
 * levels in step: checking or unchecking a message sets all its signals the same way, and checking
 * a signal checks its message. The cascading flag stops the handler from acting on the Checked
 * changes it makes itself, and SetAll sets it too, so bulk changes skip the handler. Once the
 * dialog closes with Import, GetSelection reads the ticked nodes back out.
 */
using DbcParserLib.Model;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Message = DbcParserLib.Model.Message;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Modal messages-and-signals selection tree: message rows carry checkboxes
    /// cascading to their signals; checking a signal also checks its message.
    /// </summary>
    internal sealed class DbcImportDialog : Form
    {
        private readonly TreeView tree;
        private bool cascading;

        public DbcImportDialog(IEnumerable<Message> messages)
        {
            Text = "Select CAN Input Messages and Signals to Import";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false; MaximizeBox = false; ShowInTaskbar = false;
            ClientSize = new Size(704, 581);

            var label = new Label
            {
                Text = "Tick the CAN messages and signals you want to import from this DBC:",
                Location = new Point(12, 12), Size = new Size(ClientSize.Width - 24, 22)
            };
            tree = new TreeView
            {
                Location = new Point(12, 40),
                Size = new Size(ClientSize.Width - 24, ClientSize.Height - 112),
                CheckBoxes = true
            };
            tree.AfterCheck += Tree_AfterCheck;

            foreach (var msg in messages)
            {
                // The mask clears the top three bits of the 32-bit ID, so 0x80000123 is shown as
                // 0x123 (291).
                uint id = msg.ID & 0x1FFFFFFF;
                var node = new TreeNode($"0x{id:X3} ({id}) - {msg.Name}  [{msg.Signals.Count} signals]") { Tag = msg };
                foreach (var s in msg.Signals)
                    node.Nodes.Add(new TreeNode(s.Name) { Tag = s });
                tree.Nodes.Add(node);
            }
            tree.ExpandAll();

            var all = new Button { Text = "Select All", Location = new Point(12, ClientSize.Height - 60), Size = new Size(100, 28) };
            all.Click += (s, e) => SetAll(true);
            var none = new Button { Text = "Select None", Location = new Point(120, ClientSize.Height - 60), Size = new Size(110, 28) };
            none.Click += (s, e) => SetAll(false);
            // Setting DialogResult on Import and Cancel closes the modal dialog with that result;
            // AcceptButton and CancelButton below tie them to Enter and Esc.
            var ok = new Button { Text = "Import", Location = new Point(ClientSize.Width - 244, ClientSize.Height - 60), Size = new Size(110, 28), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Location = new Point(ClientSize.Width - 122, ClientSize.Height - 60), Size = new Size(110, 28), DialogResult = DialogResult.Cancel };

            Controls.Add(label);
            Controls.Add(tree);
            Controls.Add(all);
            Controls.Add(none);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Each programmatic Checked change below raises AfterCheck again; this guard makes
            // those nested calls return at once.
            if (cascading) return;
            cascading = true;
            try
            {
                if (e.Node.Tag is Message)
                {
                    // The signals are set while the guard is up, so their own rule (checking the
                    // parent) does not run for them.
                    foreach (TreeNode child in e.Node.Nodes) child.Checked = e.Node.Checked;
                }
                else if (e.Node.Checked && e.Node.Parent != null && !e.Node.Parent.Checked)
                {
                    // Unchecking a signal never unchecks its message, so a message can stay
                    // checked with none of its signals checked; GetSelection then leaves it out.
                    e.Node.Parent.Checked = true;
                }
            }
            finally
            {
                cascading = false;
            }
        }

        private void SetAll(bool value)
        {
            // With the flag up the handler does nothing, so the loop sets both the messages and
            // their signals itself.
            cascading = true;
            try
            {
                foreach (TreeNode node in tree.Nodes)
                {
                    node.Checked = value;
                    foreach (TreeNode child in node.Nodes) child.Checked = value;
                }
            }
            finally
            {
                cascading = false;
            }
        }

        /// <summary>Checked messages with their checked signals (non-empty signal lists only).</summary>
        public List<KeyValuePair<Message, List<Signal>>> GetSelection()
        {
            var result = new List<KeyValuePair<Message, List<Signal>>>();
            foreach (TreeNode node in tree.Nodes)
            {
                // Checked signals under an unchecked message are not collected.
                if (!node.Checked) continue;
                var signals = new List<Signal>();
                foreach (TreeNode child in node.Nodes)
                    if (child.Checked) signals.Add((Signal)child.Tag);
                // A message with no checked signals is not added to the result.
                if (signals.Count > 0) result.Add(new KeyValuePair<Message, List<Signal>>((Message)node.Tag, signals));
            }
            return result;
        }
    }
}
