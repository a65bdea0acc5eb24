// Stand-in for the third-party MWControlSuite multi-select tree control, which is not to be had.
// It holds only what the editor calls: a TreeView with a set of selected nodes (Ctrl+click adds or
// removes one) drawn highlighted, and the rubberband settings that the editor assigns.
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

		public MWRubberbandGradientBlend[] RubberbandGradientBlend;
		public MWRubberbandGradientColorBlend[] RubberbandGradientColorBlend;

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
		/// Adds the node to the selection; with MultiSelect Off it replaces the selection. When
		/// makeCurrent is true the node also becomes the TreeView's SelectedNode.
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
			if(makeCurrent)
			{
				SelectedNode = node;
			}
		}

		private void DeselectNode(TreeNode node)
		{
			m_SelNodes.Remove(node);
			node.BackColor = Color.Empty;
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
