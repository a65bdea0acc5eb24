// Stand-in for the third-party MWControlSuite multi-select tree control, which is not to be had.
// It holds only what the editor calls: a TreeView with a set of selected nodes (Ctrl+click adds or
// removes one) drawn highlighted, label edits that wait out a double-click, and the rubberband
// settings that the editor assigns.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MWControlSuite
{
	public enum TreeViewMultiSelect
	{
		Off,
		Multi
	}

	public class MWRubberbandGradientBlend
	{
	}

	public class MWRubberbandGradientColorBlend
	{
	}

	/// <summary>
	/// Entry of MWTreeView.SelNodes.
	/// </summary>
	public class MWTreeNodeWrapper
	{
		public TreeNode Node;

		public MWTreeNodeWrapper(TreeNode node)
		{
			Node = node;
		}
	}

	public class MWTreeView : TreeView
	{
		private Hashtable m_SelNodes = new Hashtable();
		private TreeViewMultiSelect m_MultiSelect = TreeViewMultiSelect.Multi;

		private Timer m_EditTimer = new Timer();
		private TreeNode m_EditNode;
		private bool m_Clicking = false;

		public MWRubberbandGradientBlend[] RubberbandGradientBlend;
		public MWRubberbandGradientColorBlend[] RubberbandGradientColorBlend;

		public MWTreeView()
		{
			m_EditTimer.Interval = SystemInformation.DoubleClickTime;
			m_EditTimer.Tick += new System.EventHandler(EditTimer_Tick);
		}

		/// <summary>
		/// Selected nodes, keyed by node, each held by an MWTreeNodeWrapper. Removing a node from
		/// the tree leaves it here.
		/// </summary>
		public Hashtable SelNodes
		{
			get { return m_SelNodes; }
		}

		public TreeViewMultiSelect MultiSelect
		{
			get { return m_MultiSelect; }
			set
			{
				m_MultiSelect = value;
				if(m_MultiSelect == TreeViewMultiSelect.Off && m_SelNodes.Count > 1)
				{
					ClearSelNodes();
				}
			}
		}

		public void ClearSelNodes()
		{
			foreach(MWTreeNodeWrapper selNode in m_SelNodes.Values)
			{
				selNode.Node.BackColor = Color.Empty;
			}
			m_SelNodes.Clear();
		}

		/// <summary>
		/// Adds the node to the selection; with MultiSelect Off it replaces the selection. The editor
		/// passes false for makeCurrent, and only that form is kept: SelectedNode does not change.
		/// </summary>
		public void SelectNode(TreeNode node, bool makeCurrent)
		{
			if(m_MultiSelect == TreeViewMultiSelect.Off)
			{
				ClearSelNodes();
			}
			if(!m_SelNodes.Contains(node))
			{
				m_SelNodes.Add(node, new MWTreeNodeWrapper(node));
				node.BackColor = Color.LightSteelBlue;
			}
		}

		private void DeselectNode(TreeNode node)
		{
			m_SelNodes.Remove(node);
			node.BackColor = Color.Empty;
		}

		/// <summary>
		/// A click on the selected node starts the label edit only when no second click or drag
		/// follows it, so a double-click or a drag does not start renaming the node.
		/// </summary>
		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
		{
			if(m_Clicking)
			{
				e.CancelEdit = true;
				m_EditNode = e.Node;
				m_EditTimer.Stop();
				m_EditTimer.Start();
				return;
			}
			base.OnBeforeLabelEdit(e);
		}

		private void EditTimer_Tick(object sender, System.EventArgs e)
		{
			m_EditTimer.Stop();
			if(m_EditNode != null && m_EditNode.TreeView == this)
			{
				m_EditNode.BeginEdit();
			}
		}

		/// <summary>
		/// The TreeView raises no AfterSelect for a click on its SelectedNode, which a selection made
		/// by code can leave outside SelNodes. Such a click selects the node here instead of renaming
		/// it; a click on the node that is the whole selection still renames it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			m_EditTimer.Stop();
			m_Clicking = true;
			base.OnMouseDown(e);
			m_Clicking = false;
			TreeNode node = GetNodeAt(e.X, e.Y);
			if(e.Button == MouseButtons.Left && node != null && node == SelectedNode && !(m_SelNodes.Count == 1 && m_SelNodes.Contains(node)))
			{
				m_EditTimer.Stop();
				OnAfterSelect(new TreeViewEventArgs(node, TreeViewAction.ByMouse));
			}
		}

		protected override void OnDoubleClick(System.EventArgs e)
		{
			m_EditTimer.Stop();
			base.OnDoubleClick(e);
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			m_EditTimer.Stop();
			base.OnItemDrag(e);
		}

		/// <summary>
		/// A selection by the user updates SelNodes before the AfterSelect handlers run: a plain
		/// click selects only that node, a Ctrl+click adds or removes it. A selection made by code
		/// (TreeViewAction.Unknown), such as the TreeView's own when it gets the focus or loses its
		/// selected node, leaves SelNodes as it is unless SelNodes is empty.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			if(e.Action == TreeViewAction.Unknown)
			{
				if(m_SelNodes.Count == 0 && e.Node != null)
				{
					SelectNode(e.Node, false);
				}
			}
			else if(e.Node != null)
			{
				bool control = (Control.ModifierKeys & Keys.Control) == Keys.Control;
				if(control && m_MultiSelect != TreeViewMultiSelect.Off)
				{
					if(m_SelNodes.Contains(e.Node))
					{
						DeselectNode(e.Node);
					}
					else
					{
						SelectNode(e.Node, false);
					}
				}
				else
				{
					ClearSelNodes();
					SelectNode(e.Node, false);
				}
			}
			base.OnAfterSelect(e);
		}
	}
}
