/*
 * Checks that a freshly started editor fills its class tree from the engine, with a root node,
 * four category nodes and one node per class tagged with an ObjectProxy. Each proxy is of its own
 * generated type, whose `m_` fields carry the engine property types. The test then clicks a class
 * node and expects its proxy in the property grid. Finally it loads image data and rebuilds the
 * class definitions, after which Sprite's image field is an enum of the loaded file names.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Editor;
using Xunit;

namespace Editor.Tests
{
	public class StartTests
	{
		/// <summary>
		/// Searches only two levels below the root, the categories and their children, and returns
		/// null when no class node has that text.
		/// </summary>
		internal static TreeNode ClassNode(MainForm main, string className)
		{
			foreach(TreeNode category in main.ClassTree.Nodes[0].Nodes)
			{
				foreach(TreeNode node in category.Nodes)
				{
					if(node.Text == className) return node;
				}
			}
			return null;
		}

		[Fact]
		public void StartFillsTheClassTreeFromTheEngineWithTypedProxies()
		{
			Ui.Run(main =>
			{
				TreeNode root = main.ClassTree.Nodes[0];
				Assert.Equal("Object Types", root.Text);
				Assert.Equal(new[] { "Animation", "Audio", "Logic", "Visuals" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
				TreeNode sprite = ClassNode(main, "Sprite");
				Assert.Equal("Visuals", sprite.Parent.Text);

				ObjectProxy proxy = (ObjectProxy)sprite.Tag;
				Assert.Equal("", proxy.objectId);
				// Field types follow the engine's property types: X gives int, Visible gives bool
				// and Volume gives decimal.
				Assert.Equal(typeof(int), proxy.GetType().GetField("m_X").FieldType);
				Assert.Equal(typeof(bool), proxy.GetType().GetField("m_Visible").FieldType);
				Assert.Equal(typeof(decimal), ((ObjectProxy)ClassNode(main, "Sound").Tag).GetType().GetField("m_Volume").FieldType);

				MainFormTests.Click(main.ClassTree, sprite);
				PropertyGrid grid = Ui.Get<PropertyGrid>(main, "propertyGrid");
				Assert.Same(proxy, grid.SelectedObjects.Single());
				Assert.Equal("64", proxy.GetProperty("Width"));

				// A custom type with values becomes an enum of them.
				UIFramework.LoadImageData("/images/hero.png", "");
				// The rebuild produces new proxy types, so the Sprite node's tag is read again
				// here instead of reusing `proxy`.
				Ui.Call(main, "RebuildClassDefinitions");
				Type image = ((ObjectProxy)ClassNode(main, "Sprite").Tag).GetType().GetField("m_Image").FieldType;
				Assert.True(image.IsEnum);
				// Only the file name is kept: "/images/hero.png" gives the single enum name
				// "hero.png".
				Assert.Equal(new[] { "hero.png" }, Enum.GetNames(image));
			});
		}
	}
}
