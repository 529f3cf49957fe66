/*
 * Wraps a WinForms tree node together with its payload, linking the two through the node's Tag.
 * Each wrapper keeps its own list of child wrappers, so the visible tree can be rebuilt from it.
 * Child nodes are created and expanded through a shared high-speed dispatcher, while most setters
 * go through InvokeIfRequired on the TreeView. Filter walks the wrapper tree recursively,
 * detaching and re-adding native child nodes. Only matching nodes, their ancestors and all their
 * descendants stay visible, and each node is then expanded or collapsed.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.TreeView.TreeNode
{
    public class BasicTreeNode<T> : IBasicTreeNode<T>, ITreeNode<T>
    {
        #region Properties and Events
        private static ILogger Logger = LogRepository.Instance["Core"];
        public object Tag { get; set; }
        public T Data { get; private set; }

        public event EventHandler DoubleClick;
        public event EventHandler<TreeViewAction> BeforeCheck;
        public event EventHandler<TreeViewAction> AfterCheck;

        /// <summary>
        /// Wrapper for TreeView node Checked
        /// </summary>
        public bool Checked
        {
            get => TreeNode.Checked;
            // Writes are marshalled onto the TreeView's thread; reads go straight to the native
            // node.
            set => TreeView.InvokeIfRequired<bool>(() => TreeNode.Checked = value);
        }

        /// <summary>
        /// Wrapper for TreeView node IsSelected
        /// </summary>
        public bool IsSelected
        {
            get => TreeNode.IsSelected;
            set => TreeView.InvokeIfRequired(() =>
            {
                // Only true has an effect; setting false leaves the current selection unchanged.
                if (value)
                {
                    TreeView.SelectedNode = TreeNode;
                }
            });
        }
        /// <summary>
        /// Static in a generic class, so there is one field per closed BasicTreeNode&lt;T&gt;. It
        /// runs node creation and expansion.
        /// </summary>
        private static TaskDispatcher TaskDispatcher = TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher();
        /// <summary>
        /// Read by Filter: with no filter active, nodes with this flag are expanded and all others
        /// are collapsed.
        /// </summary>
        public bool ShouldBeExpanded { get; set; }

        /// <summary>
        /// The TreeView we are attached to.
        /// </summary>
        public System.Windows.Forms.TreeView TreeView { get; private set; }

        /// <summary>
        /// The TreeNode we are attached to.
        /// </summary>
        public System.Windows.Forms.TreeNode TreeNode { get; private set; }
        protected Func<System.Windows.Forms.TreeNode, bool> FilterFunc { get; set; }
        /// <summary>
        /// Holds the full set of child wrappers, even while Filter has detached their native nodes,
        /// so a later Filter call can re-add them.
        /// </summary>
        protected List<IBasicTreeNode<object>> Children { get; set; } = new List<IBasicTreeNode<object>>();
        #endregion

        /// <summary>
        /// Constructs a new TreeNode
        /// </summary>
        /// <param name="treeView">The TreeView we are attached too.</param>
        /// <param name="treeNode">The TreeNode we are attached too.</param>
        /// <param name="data">The object we encapsulate.</param>
        public BasicTreeNode(System.Windows.Forms.TreeView treeView, System.Windows.Forms.TreeNode treeNode, T data)
        {
            TreeView = treeView;
            TreeNode = treeNode;
            Data = data;

            // Ensures that AddContextMenu and RemoveContextMenu always have a strip to work with.
            if (TreeNode.ContextMenuStrip == null)
            {
                TreeNode.ContextMenuStrip = new ContextMenuStrip();
            }

            // Lets code that holds only the native node get back to this wrapper.
            TreeNode.Tag = this;
        }

        public void Check()
        {
            TreeView.InvokeIfRequired(() =>
            {
                TreeNode.Checked = true;
            });
        }

        public void Select()
        {
            TreeView.InvokeIfRequired(() =>
            {
                TreeView.SelectedNode = TreeNode;
            });
        }

        public void AddContextMenu(string text, EventHandler callback)
        {
            // Under Mono the item is made on the UI thread, as AddNode makes the node: its font comes
            // from libgdiplus, whose font cache two threads at once corrupt.
            if (Type.GetType("Mono.Runtime") != null && TreeView.InvokeRequired)
            {
                // The same call is repeated through the dispatcher, and this invocation returns at
                // once.
                TaskDispatcher.ExecuteAction(() => AddContextMenu(text, callback));
                return;
            }
            var contextMenu = new ToolStripMenuItem();
            // The name is the text, so RemoveContextMenu finds the item by the same string; if
            // texts repeat, RemoveByKey removes the first match.
            contextMenu.Name = text;
            contextMenu.Text = text;
            contextMenu.Click += callback;

            TreeNode.ContextMenuStrip.Items.Add(contextMenu);
        }

        public void RemoveContextMenu(string text)
        {
            TreeNode.ContextMenuStrip.Items.RemoveByKey(text);
        }

        public void ExpandAll()
        {
            // Expansion goes through the dispatcher, like node creation.
            TaskDispatcher.ExecuteAction(() => this.TreeNode.ExpandAll());
        }

        public void FireDoubleClick()
        {
            this.InvokeSafe(DoubleClick, this, EventArgs.Empty);
        }

        public void FireBeforeCheck(TreeViewAction action)
        {
            this.InvokeSafe(BeforeCheck, this, action);
        }

        public void FireAfterCheck(TreeViewAction action)
        {
            this.InvokeSafe(AfterCheck, this, action);
        }

        public ITreeNode<T1> AddNode<T1>(T1 data, string text) where T1 : class
        {
            IBasicTreeNode<T1> res = null;
            TaskDispatcher.ExecuteAction(() =>
            {
                var childTreeNode = new System.Windows.Forms.TreeNode(text);
                this.TreeNode.Nodes.Add(childTreeNode);

                res = new BasicTreeNode<T1>(TreeView, childTreeNode, data);
                // Recorded in Children so that Filter can later detach and re-add this node.
                this.Children.Add((IBasicTreeNode<object>)res);
            });

            // res is set only inside the dispatched action, so a non-null result depends on
            // ExecuteAction running that action before it returns.
            return res;

        }

        public ITreeNode<T1> AddNode<T1>(T1 data, string text, int image, int selectedImage) where T1 : class
        {
            IBasicTreeNode<T1> res = null;
            TaskDispatcher.ExecuteAction(() =>
            {
                // image and selectedImage are indexes into the TreeView's ImageList, for the
                // normal and the selected state.
                var childTreeNode = new System.Windows.Forms.TreeNode(text, image, selectedImage);
                this.TreeNode.Nodes.Add(childTreeNode);

                res = new BasicTreeNode<T1>(TreeView, childTreeNode, data);
                this.Children.Add((IBasicTreeNode<object>)res);
            });
            return res;
        }

        public bool Filter(bool parentMatches, Func<System.Windows.Forms.TreeNode, bool> func)
        {        
            FilterFunc = func;
            // A node matches if an ancestor matched, if no filter is given, or if func accepts it.
            // For example, with parentMatches false and func rejecting the node, the result is
            // false and only the children can keep it visible.
            var thisMatches = parentMatches || func == null || (func != null && func(this.TreeNode));
            var recursiveMatches = thisMatches;

            // All native children are detached first and re-added below in the order of Children,
            // so the shown order follows insertion order.
            TreeNode.Nodes.Clear();
            foreach (var child in Children)
            {
                // Every child is filtered recursively, even when this node matches; passing true
                // in that case keeps the child's whole subtree.
                var childSubtreeMatches = child.Filter(thisMatches, func);

                if (!thisMatches)
                {
                    // A non-matching node stays visible only when some descendant matches; its
                    // result turns true as soon as any child subtree does.
                    recursiveMatches |= childSubtreeMatches;
                    if (childSubtreeMatches)
                    {
                        this.TreeNode.Nodes.Add(child.TreeNode);
                    }
                    // else don't show this node
                    else
                    {
                        this.TreeNode.Nodes.Remove(child.TreeNode);
                    }
                }

                // this node matches, show it and all children
                else
                {
                    this.TreeNode.Nodes.Add(child.TreeNode);
                }
            }

            // While a filter is active every node is expanded so hits are visible; without one,
            // only nodes flagged ShouldBeExpanded stay open.
            if (func != null)
            {
                this.TreeNode.Expand();
            }
            else if (ShouldBeExpanded) 
            {
                this.TreeNode.Expand();
            }
            else
            {
                this.TreeNode.Collapse();
            }
           

            // True when this node or any of its descendants matched, which tells the parent
            // whether to keep this node.
            return recursiveMatches;
        }
    }
}
