/*
 * Builds the preset check filters for a data-link tree. Each filter takes a node, may set its
 * Checked flag as a side effect, and returns the resulting state.
 */
using System;
using System.Windows.Forms;

using FENLAVIK.Models.Data.DataLink;

namespace FENLAVIK.UI.Forms.Common
{
	public class DataLinkTreeNodeSelectionOption : SelectionOption<TreeNode, bool>
	{
		public DataLinkTreeNodeSelectionOption(string name, string tooltip, Func<TreeNode, bool> filter)
			: base(name, tooltip, filter)
		{ }

		public static DataLinkTreeNodeSelectionOption[] GetOptions()
		{
			// Custom keeps the current check. Standard copies StandardLogging only for
			// DataLinkModel-tagged nodes and leaves others unchanged. None clears each node it
			// visits.
			return new DataLinkTreeNodeSelectionOption[]
			{
				new DataLinkTreeNodeSelectionOption("Custom", "User-defined data links", node =>
					node.Checked),
				new DataLinkTreeNodeSelectionOption("Standard ", "Pre - selects only the most - used data links", node =>
					node.Tag is DataLinkModel dataLink ?
					node.Checked = dataLink.StandardLogging : node.Checked),
				new DataLinkTreeNodeSelectionOption("None", "De-selects all data links", node =>
					node.Checked = false),
			};
		}
	}
}
