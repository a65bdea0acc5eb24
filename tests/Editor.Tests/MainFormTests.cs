using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Editor;
using Xunit;

namespace Editor.Tests
{
	public class MainFormTests
	{
		private class Item : GridItem
		{
			private readonly string m_Label;
			private readonly object m_Value;
			public Item(string label, object value) { m_Label = label; m_Value = value; }
			public override GridItemCollection GridItems { get { return null; } }
			public override GridItemType GridItemType { get { return GridItemType.Property; } }
			public override string Label { get { return m_Label; } }
			public override GridItem Parent { get { return null; } }
			public override System.ComponentModel.PropertyDescriptor PropertyDescriptor { get { return null; } }
			public override object Value { get { return m_Value; } }
			public override bool Select() { return true; }
		}

		internal static TreeNode Create(MainForm main, string className, TreeNode parent = null)
		{
			TreeNodeCollection nodes = parent == null ? main.ObjectTree.Nodes : parent.Nodes;
			Ui.Call(main, "CreateNewObject", className, "", parent == null ? "" : Id(parent), nodes);
			return nodes[nodes.Count - 1];
		}

		internal static string Id(TreeNode node)
		{
			return ((ObjectProxy)node.Tag).objectId;
		}

		internal static void Click(MWControlSuite.MWTreeView tree, TreeNode node)
		{
			Ui.Call(tree, "OnAfterSelect", new TreeViewEventArgs(node, TreeViewAction.ByMouse));
		}

		/// <summary>
		/// What the property grid does on an edit: the selected proxies take the value, then the
		/// grid raises PropertyValueChanged.
		/// </summary>
		internal static void Edit(MainForm main, string property, object value)
		{
			PropertyGrid grid = Ui.Get<PropertyGrid>(main, "propertyGrid");
			foreach(ObjectProxy proxy in grid.SelectedObjects)
			{
				proxy.GetType().GetField("m_" + property).SetValue(proxy, value);
			}
			Ui.Call(main, "ObjectPropertyChanged", grid, new PropertyValueChangedEventArgs(new Item(property, value), value));
		}

		[Fact]
		public void DeleteWithChildrenThenUndoRecreatesThem()
		{
			Ui.Run(main =>
			{
				TreeNode parent = Create(main, "Sprite");
				TreeNode child = Create(main, "Text", parent);
				string parentId = Id(parent), childId = Id(child);
				Click(main.ObjectTree, parent);
				Edit(main, "X", 30);
				UIFramework.SetObjectPropertyValue(childId, "Text", "Hello");
				Click(main.ObjectTree, child);
				Click(main.ObjectTree, parent);

				main.CheckKeysUp(new KeyEventArgs(Keys.Delete));
				Assert.Null(UIFramework.GetObjectIds());
				main.CheckKeysUp(new KeyEventArgs(Keys.Control | Keys.Z));

				Assert.Equal(new[] { parentId }, UIFramework.GetRootObjectIds());
				Assert.Equal(new[] { childId }, UIFramework.GetObjectChildren(parentId));
				Assert.Equal("Sprite1", UIFramework.GetObjectName(parentId));
				Assert.Equal("Text1", UIFramework.GetObjectName(childId));
				Assert.Equal("30", UIFramework.GetObjectPropertyValue(parentId, "X"));
				Assert.Equal("Hello", UIFramework.GetObjectPropertyValue(childId, "Text"));
				Assert.Equal("Text1", main.ObjectTree.Nodes[0].Nodes[0].Text);
			});
		}
	}
}
