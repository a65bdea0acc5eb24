/*
 * Tests the editor's main form by calling its private handlers and fields through Ui, then
 * checking the result in the trees, the property grid and the engine through UIFramework. Static
 * helpers, also used by the logic editor tests, do the following: create objects as a class drop
 * would, read an object's id from its node's ObjectProxy tag, select nodes, build drop events in
 * screen coordinates and replay a property-grid edit. Each test runs inside Ui.Run with a fresh
 * MainForm and writes its files to Ui.TempDir. The tests cover render-view selection and dragging,
 * tree clicks, saving and loading, resetting, window layout, imports, creating and reparenting
 * objects, multi-selection, undo and redo, renaming, the Windows menu and Help.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Editor;
using Xunit;

namespace Editor.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// This is a minimal property-grid item, just enough to build a
		/// PropertyValueChangedEventArgs. Only Label and Value carry data; the other members return
		/// null or fixed values.
		/// </summary>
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

		internal static PropertyValueChangedEventArgs Changed(string label, object value, object oldValue)
		{
			// The old value is passed through as given; Edit passes the new value for both.
			return new PropertyValueChangedEventArgs(new Item(label, value), oldValue);
		}

		/// <summary>
		/// What a class dropped on the object tree does: a new object, a child of parent if given.
		/// </summary>
		internal static TreeNode Create(MainForm main, string className, TreeNode parent = null)
		{
			// This picks the collection the new node should land in and returns that collection's
			// last node as the one just created.
			TreeNodeCollection nodes = parent == null ? main.ObjectTree.Nodes : parent.Nodes;
			// A root object gets an empty parent id.
			Ui.Call(main, "CreateNewObject", className, "", parent == null ? "" : Id(parent), nodes);
			return nodes[nodes.Count - 1];
		}

		internal static string Id(TreeNode node)
		{
			// The node's Tag must be an ObjectProxy. Its objectId is the engine's id, and a class
			// node's id is empty, as a test below checks.
			return ((ObjectProxy)node.Tag).objectId;
		}

		internal static void Click(MWControlSuite.MWTreeView tree, TreeNode node)
		{
			// This raises AfterSelect as a mouse selection would, without moving the mouse.
			Ui.Call(tree, "OnAfterSelect", new TreeViewEventArgs(node, TreeViewAction.ByMouse));
		}

		/// <summary>
		/// A drag's drop on the node, in screen coordinates as the events give them.
		/// </summary>
		internal static DragEventArgs DropOn(object data, TreeNode node)
		{
			Rectangle b = node.Bounds;
			// The drop point is the centre of the node's bounds, converted from tree client
			// coordinates to screen coordinates, because drag events report screen points.
			Point p = node.TreeView.PointToScreen(new Point(b.X + b.Width / 2, b.Y + b.Height / 2));
			return new DragEventArgs(new DataObject(data), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.Move);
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
				// This sets the proxy field named "m_" plus the property name. A wrong name makes
				// GetField return null, and the test then throws.
				proxy.GetType().GetField("m_" + property).SetValue(proxy, value);
			}
			// The old and new values are the same here.
			Ui.Call(main, "ObjectPropertyChanged", grid, Changed(property, value, value));
		}

		private static void Menu(MainForm main, string item)
		{
			Ui.Get<MenuItem>(main, item).PerformClick();
		}

		[Fact]
		public void RenderViewPressSelectsDragMovesAndRightPressPushesUndo()
		{
			Ui.Run(main =>
			{
				TreeNode sprite = Create(main, "Sprite");
				ObjectProxy proxy = (ObjectProxy)sprite.Tag;
				UIFramework.SetObjectPropertyValue(Id(sprite), "X", "10");
				RenderView view = Ui.Get<RenderView>(main, "renderView");

				// A left press at (20, 20) lands on the sprite at X 10. The selection is applied
				// later, so the test waits for it.
				Ui.Call(view, "RenderViewMouseEventDown", view, new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
				Ui.WaitFor(() => main.ObjectTree.SelNodes.Contains(sprite));
				Assert.Same(proxy, Ui.Get<PropertyGrid>(main, "propertyGrid").SelectedObjects.Single());

				Ui.Call(view, "RenderViewMouseEventMove", view, new MouseEventArgs(MouseButtons.Left, 0, 25, 27, 0));
				Ui.Call(view, "RenderViewMouseEventUp", view, new MouseEventArgs(MouseButtons.Left, 1, 25, 27, 0));
				// Moving from (20, 20) to (25, 27) drags by (5, 7), so X goes from 10 to 15 and Y
				// goes to 7.
				Ui.WaitFor(() => proxy.GetProperty("X") == "15");
				Assert.Equal("7", proxy.GetProperty("Y"));

				int undo = Ui.Get<Stack>(main, "m_UndoStack").Count;
				// A right press must push exactly one undo entry.
				Ui.Call(view, "RenderViewMouseEventDown", view, new MouseEventArgs(MouseButtons.Right, 1, 20, 20, 0));
				Assert.Equal(undo + 1, Ui.Get<Stack>(main, "m_UndoStack").Count);
			});
		}

		/// <summary>
		/// A left click on the node as the mouse gives it to the tree.
		/// </summary>
		private static void MouseClick(MWControlSuite.MWTreeView tree, TreeNode node)
		{
			Rectangle b = node.Bounds;
			// The click point is 2 pixels inside the node's left edge and vertically centred, so
			// the tree's own hit test finds the node.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, b.X + 2, b.Y + b.Height / 2, 0);
			Ui.Call(tree, "OnMouseDown", e);
			Ui.Call(tree, "OnMouseUp", e);
		}

		[Fact]
		public void TreeClickAfterARenderViewSelectionSelectsThatNode()
		{
			Ui.Run(main =>
			{
				TreeNode a = Create(main, "Sprite"), b = Create(main, "Sprite");
				// Placing b at X 200 makes the render-view press at 210 pick b rather than a.
				UIFramework.SetObjectPropertyValue(Id(b), "X", "200");
				// Node bounds stay empty until the tree has been laid out, so the click waits for
				// them.
				Ui.WaitFor(() => !a.Bounds.IsEmpty, 2000);
				MouseClick(main.ObjectTree, a);
				Assert.Equal(new[] { Id(a) }, UIFramework.GetSelectedObjects());

				RenderView view = Ui.Get<RenderView>(main, "renderView");
				Ui.Call(view, "RenderViewMouseEventDown", view, new MouseEventArgs(MouseButtons.Left, 1, 210, 20, 0));
				Ui.Call(view, "RenderViewMouseEventUp", view, new MouseEventArgs(MouseButtons.Left, 1, 210, 20, 0));
				Ui.WaitFor(() => main.ObjectTree.SelNodes.Contains(b));

				MouseClick(main.ObjectTree, a);
				Assert.Equal(new object[] { a }, main.ObjectTree.SelNodes.Keys.Cast<object>());
				Assert.Same(a.Tag, Ui.Get<PropertyGrid>(main, "propertyGrid").SelectedObjects.Single());
				Assert.Equal(new[] { Id(a) }, UIFramework.GetSelectedObjects());
				// Pumping messages past the double-click time shows that the earlier click started
				// no label edit.
				Ui.Pump(SystemInformation.DoubleClickTime + 200);
				Assert.False(a.IsEditing);

				// A slow second click on the node that is the whole selection renames it.
				MouseClick(main.ObjectTree, a);
				// The edit starts after a delay, so the test waits for it. EndEdit(true) cancels
				// it, so the name is kept.
				Ui.WaitFor(() => a.IsEditing, 2000);
				a.EndEdit(true);
			});
		}

		[Fact]
		public void SaveThenLoadKeepsTheScene()
		{
			string file = Path.Combine(Ui.TempDir, "scene.txt");
			File.Delete(file);
			Ui.Run(main =>
			{
				TreeNode parent = Create(main, "Sprite");
				TreeNode child = Create(main, "Text", parent);
				UIFramework.SetObjectName(Id(parent), "Hero");
				UIFramework.SetObjectPropertyValue(Id(child), "Text", "Hello: world.");
				string parentId = Id(parent);

				Ui.Set(main, "m_SaveFile", file);
				Menu(main, "menuItem42");
				Ui.WaitFor(() => File.Exists(file) && !Ui.Get<Timer>(main, "WaitTimer").Enabled);
				// The wait form is hidden once the save has finished.
				Assert.False(Ui.Get<Form>(main, "m_WaitForm").Visible);

				Ui.Call(main, "ResetAll");
				Assert.Empty(main.ObjectTree.Nodes);
				Ui.Set(main, "m_SaveFile", "");
				Ui.Call(main, "LoadLevel", file);

				// The title shows the path of the loaded file.
				Assert.Equal("UIEditor - " + file, main.Text);
				TreeNode hero = main.ObjectTree.Nodes.Cast<TreeNode>().Single();
				Assert.Equal("Hero", hero.Text);
				// The file keeps ids and names, and the child comes back with the default name
				// Text1.
				Assert.Equal(parentId, Id(hero));
				Assert.Equal("Text1", hero.Nodes[0].Text);
				Assert.Equal("Hello: world.", UIFramework.GetObjectPropertyValue(Id(hero.Nodes[0]), "Text"));

				// A file the engine cannot write is reported and the changes stay unsaved.
				Ui.Set(main, "m_SavePath", Path.Combine(Ui.TempDir, "missing", "scene.txt"));
				// m_SavePath points into a folder that does not exist. The timer tick must report
				// the failure and leave m_AskForConfirmSaveAtEnd true.
				Assert.NotNull(Ui.Dismissing(() => Ui.Call(main, "SaveTimer_Tick", null, EventArgs.Empty)));
				Assert.True(Ui.Get<bool>(main, "m_AskForConfirmSaveAtEnd"));
			});
		}

		[Fact]
		public void LoadWithAFileOpenRestartsTheEditorWithThatFile()
		{
			string file = Path.Combine(Ui.TempDir, "next.txt");
			Ui.Run(main =>
			{
				Create(main, "Sprite");
				Assert.True(UIFramework.SaveToFile(file, false));
				// With a file already open and nothing to confirm, LoadLevel asks the form to
				// close and stores the path for the next editor.
				Ui.Set(main, "m_SaveFile", Path.Combine(Ui.TempDir, "open.txt"));
				Ui.Set(main, "m_AskForConfirmSaveAtEnd", false);
				bool closing = false;
				// Cancelling Closing keeps this form alive for the rest of the test while
				// recording that a close was requested.
				System.ComponentModel.CancelEventHandler keepOpen = (s, e) => { closing = true; e.Cancel = true; };
				main.Closing += keepOpen;
				Ui.Call(main, "LoadLevel", file);
				main.Closing -= keepOpen;
				Assert.True(closing);
				Assert.Equal(file, MainForm.m_FileToLoadNext);

				// Main hands the path to the new editor in m_FileToLoadNext.
				MainForm next = Ui.Start();
				// The new editor loads the file and clears m_FileToLoadNext. It is closed even if
				// a check fails.
				try
				{
					Assert.Equal("", MainForm.m_FileToLoadNext);
					Assert.Equal("UIEditor - " + file, next.Text);
					Assert.Equal("Sprite1", next.ObjectTree.Nodes.Cast<TreeNode>().Single().Text);
				}
				finally
				{
					Ui.Close(next);
				}
			});
		}

		[Fact]
		public void ResetAllAndResetClassDefinitions()
		{
			Ui.Run(main =>
			{
				TreeNode sprite = Create(main, "Sprite");
				TreeNode text = Create(main, "Text", sprite);
				ObjectProxy before = (ObjectProxy)sprite.Tag;
				// After menuItem24, each node's proxy is replaced by an instance of a different
				// type with the same object id, and GetObject returns the new proxy.
				Menu(main, "menuItem24");
				Assert.NotSame(before, sprite.Tag);
				Assert.Same(sprite.Tag, main.GetObject(Id(sprite)));
				Assert.Same(text.Tag, main.GetObject(Id(text)));
				Assert.NotEqual(before.GetType(), sprite.Tag.GetType());
				Assert.Equal(before.objectId, Id(sprite));

				// ResetAll empties the scene, and the engine then returns null for the ids, while
				// the class tree still holds Sprite.
				Ui.Call(main, "ResetAll");
				Assert.Empty(main.ObjectTree.Nodes);
				Assert.Null(UIFramework.GetObjectIds());
				Assert.NotNull(StartTests.ClassNode(main, "Sprite"));
			});
		}

		[Fact]
		public void ExitWritesTheWindowLayoutThatTheNextStartUses()
		{
			string config = Path.Combine(Ui.TempDir, "config.xml");
			Ui.Run(main =>
			{
				main.WindowState = FormWindowState.Normal;
				// The window is set to Normal first, so SetBounds sets the bounds that get stored.
				main.SetBounds(10, 20, 650, 480);
				// menuItem32 exits, which disposes the form and writes config.xml.
				Menu(main, "menuItem32");
				Assert.True(main.IsDisposed);
			});
			XmlDocument xml = new XmlDocument();
			xml.Load(config);
			Assert.Equal("650", ((XmlElement)xml.SelectSingleNode("//option[@id='m_MainWindowWidth']")).GetAttribute("value"));
			// A second Run starts a new form, and it must take its width from the stored layout.
			Ui.Run(main => Assert.Equal(650, main.Width));
			// The file is removed so later tests start without it.
			File.Delete(config);
		}

		[Fact]
		public void ImportsBecomeEnumValuesOrClassesAndAPathOutsideTheWorkingPathIsRefused()
		{
			Ui.Run(main =>
			{
				string dir = Path.Combine(Ui.TempDir, "assets");
				Directory.CreateDirectory(dir);
				File.WriteAllText(Path.Combine(dir, "sheet.xml"), "<sheet><image name=\"walk1\"/><image name=\"walk2\"/></sheet>");
				// The working path ends with a separator, and CheckDirectory accepts paths under
				// it.
				UIFramework.SetWorkingPath(dir + Path.DirectorySeparatorChar);

				Assert.True((bool)Ui.Call(main, "CheckDirectory", Path.Combine(dir, "hero.png")));
				// Only sheet.xml exists on disk; the other assets are loaded by name, and the
				// engine still lists them.
				UIFramework.LoadImageData(Path.Combine(dir, "hero.png"), "");
				UIFramework.LoadImageData(Path.Combine(dir, "sheet.xml"), dir + Path.DirectorySeparatorChar);
				UIFramework.LoadFontData("arial", Path.Combine(dir, "arial.xml"), dir);
				UIFramework.LoadSound(Path.Combine(dir, "boom.wav"));
				UIFramework.LoadCustomObject(Path.Combine(dir, "Door.mdl"));
				// After RebuildClassDefinitions, the imported images, font and sound appear as
				// enum values of the class fields.
				Ui.Call(main, "RebuildClassDefinitions");

				// Returns the enum names of the field "m_" plus the property on the class node's
				// proxy type.
				Func<string, string, string[]> values = (c, p) => Enum.GetNames(((ObjectProxy)StartTests.ClassNode(main, c).Tag).GetType().GetField("m_" + p).FieldType);
				// hero.png keeps its file name, while the sheet adds its image names.
				Assert.Equal(new[] { "hero.png", "walk1", "walk2" }, values("Sprite", "Image"));
				Assert.Equal(new[] { "arial" }, values("Text", "Font"));
				Assert.Equal(new[] { "boom.wav" }, values("Sound", "Sound"));
				// A custom object becomes a class under the Custom category.
				Assert.Equal("Custom", StartTests.ClassNode(main, "Door").Parent.Text);

				// Cancel in the file or folder dialog imports nothing.
				File.WriteAllText(Path.Combine(dir, "tree.png"), "");
				// rock.png is preset as the file name. Both browse dialogs are dismissed, so
				// neither tree.png nor rock.png is imported.
				Ui.Get<OpenFileDialog>(main, "openFileDialog1").FileName = Path.Combine(dir, "rock.png");
				Ui.Dismissing(() => Ui.Call(main, "BrowseForImportImage", null, EventArgs.Empty));
				Ui.Dismissing(() => Ui.Call(main, "BrowseForImportImages", null, EventArgs.Empty));
				Assert.Equal(new[] { "hero.png", "walk1", "walk2" }, values("Sprite", "Image"));

				bool accepted = true;
				// A path outside the working path is reported with the text "Bad Path" and
				// refused.
				Assert.Equal("Bad Path", Ui.Dismissing(() => accepted = (bool)Ui.Call(main, "CheckDirectory", "/elsewhere/hero.png")));
				Assert.False(accepted);
			});
		}

		[Fact]
		public void DoubleClickAClassOrDropItOnAnObjectCreatesOne()
		{
			Ui.Run(main =>
			{
				TreeNode spriteClass = StartTests.ClassNode(main, "Sprite");
				spriteClass.EnsureVisible();
				Ui.WaitFor(() => !spriteClass.Bounds.IsEmpty, 2000);
				Rectangle b = spriteClass.Bounds;
				// The double-click handler finds the class from the cursor position, so the cursor
				// is moved onto the node first.
				Cursor.Position = main.ClassTree.PointToScreen(new Point(b.X + b.Width / 2, b.Y + b.Height / 2));
				Ui.Call(main, "ClassTreeItemDoubleClick", main.ClassTree, EventArgs.Empty);
				TreeNode sprite = main.ObjectTree.Nodes.Cast<TreeNode>().Single();
				Assert.Equal("Sprite1", sprite.Text);
				Assert.Equal("Sprite", UIFramework.GetObjectClassName(Id(sprite)));

				// Dropping a class node on an object creates an instance of that class as the
				// object's child.
				Ui.Call(main, "ObjectTreeDragDrop", main.ObjectTree, DropOn(StartTests.ClassNode(main, "Text"), sprite));
				Assert.Equal(new[] { Id(sprite.Nodes[0]) }, UIFramework.GetObjectChildren(Id(sprite)));

				// A category node holds no class and creates nothing.
				Ui.Call(main, "ObjectTreeDragDrop", main.ObjectTree, DropOn(StartTests.ClassNode(main, "Text").Parent, sprite));
				Assert.Single(UIFramework.GetObjectChildren(Id(sprite)));
				Assert.Equal("Text", UIFramework.GetObjectClassName(Id(sprite.Nodes[0])));
			});
		}

		[Fact]
		public void SelectedObjectsFollowInTheEngineAndTheGridEditsAllOfThem()
		{
			Ui.Run(main =>
			{
				TreeNode a = Create(main, "Sprite"), b = Create(main, "Text");
				Click(main.ObjectTree, a);
				Assert.Equal(new[] { Id(a) }, UIFramework.GetSelectedObjects());

				// SelectNode with false adds b to the selection. ObjectNodeSelected passes both
				// ids to the engine in either order, so the check sorts b last.
				main.ObjectTree.SelectNode(b, false);
				Ui.Call(main, "ObjectNodeSelected", main.ObjectTree, new TreeViewEventArgs(b));
				Assert.Equal(new[] { Id(a), Id(b) }, UIFramework.GetSelectedObjects().OrderBy(i => i == Id(b)));
				Assert.Equal(2, Ui.Get<PropertyGrid>(main, "propertyGrid").SelectedObjects.Length);

				int undo = Ui.Get<Stack>(main, "m_UndoStack").Count;
				// One edit applies to both selected objects and pushes one undo entry.
				Edit(main, "X", 40);
				Assert.Equal("40", UIFramework.GetObjectPropertyValue(Id(a), "X"));
				Assert.Equal("40", UIFramework.GetObjectPropertyValue(Id(b), "X"));
				Assert.Equal(undo + 1, Ui.Get<Stack>(main, "m_UndoStack").Count);

				// A class node shows and edits the class defaults.
				Click(main.ClassTree, StartTests.ClassNode(main, "Sprite"));
				// A class node's proxy has an empty object id, and edits to it change the class
				// default.
				Assert.Equal("", ((ObjectProxy)Ui.Get<PropertyGrid>(main, "propertyGrid").SelectedObjects.Single()).objectId);
				Edit(main, "Width", 80);
				Assert.Equal("80", UIFramework.GetPropertyDefaultValue("Sprite", "Width"));
			});
		}

		[Fact]
		public void UndoAndRedoAnEdit()
		{
			Ui.Run(main =>
			{
				TreeNode sprite = Create(main, "Sprite");
				Click(main.ObjectTree, sprite);
				Edit(main, "X", 50);
				// CheckKeysUp returns true when it handles the key. Ctrl+Z restores X in both the
				// engine and the proxy, and Ctrl+Y reapplies it.
				Assert.True(main.CheckKeysUp(new KeyEventArgs(Keys.Control | Keys.Z)));
				Assert.Equal("0", UIFramework.GetObjectPropertyValue(Id(sprite), "X"));
				Assert.Equal("0", ((ObjectProxy)sprite.Tag).GetProperty("X"));
				Assert.True(main.CheckKeysUp(new KeyEventArgs(Keys.Control | Keys.Y)));
				Assert.Equal("50", UIFramework.GetObjectPropertyValue(Id(sprite), "X"));

				// A class default is undone and redone in the engine.
				Click(main.ClassTree, StartTests.ClassNode(main, "Text"));
				Edit(main, "Width", 90);
				main.CheckKeysUp(new KeyEventArgs(Keys.Control | Keys.Z));
				// Undo restores the class default that was there before the edit.
				Assert.Equal("64", UIFramework.GetPropertyDefaultValue("Text", "Width"));
				main.CheckKeysUp(new KeyEventArgs(Keys.Control | Keys.Y));
				Assert.Equal("90", UIFramework.GetPropertyDefaultValue("Text", "Width"));
			});
		}

		[Fact]
		public void DeleteWithChildrenThenUndoRecreatesThem()
		{
			Ui.Run(main =>
			{
				TreeNode parent = Create(main, "Sprite");
				TreeNode child = Create(main, "Text", parent);
				string parentId = Id(parent), childId = Id(child);
				// Clicking the child and then the parent leaves the parent selected for Delete.
				Click(main.ObjectTree, parent);
				Edit(main, "X", 30);
				UIFramework.SetObjectPropertyValue(childId, "Text", "Hello");
				Click(main.ObjectTree, child);
				Click(main.ObjectTree, parent);

				// Delete typed in the property grid stays there.
				Ui.Get<PropertyGrid>(main, "propertyGrid").Focus();
				main.CheckKeysUp(new KeyEventArgs(Keys.Delete));
				Assert.Equal(new[] { parentId }, UIFramework.GetRootObjectIds());

				// A key in the objects window is handed on with no message box.
				main.ObjectTree.Focus();
				ObjectTrees objects = Ui.Get<ObjectTrees>(main, "objectsWindow");
				// The key handler must show no dialog for Delete; the delete itself comes from
				// CheckKeysUp.
				Assert.Null(Ui.Dismissing(() => Ui.Call(objects, "ObjectTrees_KeyDown", objects, new KeyEventArgs(Keys.Delete))));
				main.CheckKeysUp(new KeyEventArgs(Keys.Delete));
				// With the whole tree deleted, the engine returns null for the ids.
				Assert.Null(UIFramework.GetObjectIds());
				Assert.Empty(main.ObjectTree.Nodes);
				// Undo must recreate parent and child in the engine with their ids, names and
				// values, and rebuild their tree nodes.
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

		[Fact]
		public void UndoOfADeleteGivesLoadedChildrenTheirValues()
		{
			string file = Path.Combine(Ui.TempDir, "children.txt");
			Ui.Run(main =>
			{
				// The child belongs to a Sprite created inline. Both are saved and loaded, so the
				// deleted objects come from the file.
				TreeNode child = Create(main, "Text", Create(main, "Sprite"));
				string childId = Id(child);
				UIFramework.SetObjectPropertyValue(childId, "X", "11");
				UIFramework.SetObjectPropertyValue(childId, "Width", "22");
				UIFramework.SetObjectPropertyValue(childId, "Text", "child");
				Assert.True(UIFramework.SaveToFile(file, false));
				Ui.Call(main, "ResetAll");
				Ui.Call(main, "LoadLevel", file);

				Click(main.ObjectTree, main.ObjectTree.Nodes[0]);
				main.CheckKeysUp(new KeyEventArgs(Keys.Delete));
				main.CheckKeysUp(new KeyEventArgs(Keys.Control | Keys.Z));

				Assert.Equal("11", UIFramework.GetObjectPropertyValue(childId, "X"));
				Assert.Equal("22", UIFramework.GetObjectPropertyValue(childId, "Width"));
				// Visible is never set in this test, but it must come back as True after the undo.
				Assert.Equal("True", UIFramework.GetObjectPropertyValue(childId, "Visible"));
				Assert.Equal("child", UIFramework.GetObjectPropertyValue(childId, "Text"));
			});
		}

		[Fact]
		public void RenameTakesOnlyAFreeName()
		{
			Ui.Run(main =>
			{
				TreeNode a = Create(main, "Sprite"), b = Create(main, "Sprite");
				// The lambda replays a label edit and reports whether the handler accepted it,
				// that is, left CancelEdit false.
				Func<TreeNode, string, bool> rename = (node, label) =>
				{
					node.BeginEdit();
					NodeLabelEditEventArgs e = new NodeLabelEditEventArgs(node, label);
					Ui.Call(main, "ObjectTree_AfterLabelEdit", main.ObjectTree, e);
					node.EndEdit(true);
					return !e.CancelEdit;
				};
				Assert.True(rename(a, "Hero"));
				Assert.Equal("Hero", UIFramework.GetObjectName(Id(a)));

				// An empty name, a name already in use, and names containing a full stop or a
				// colon are all refused, and b keeps Sprite2.
				foreach(string refused in new[] { "", "Hero", "a.b", "a:b" })
				{
					Assert.False(rename(b, refused));
					Assert.Equal("Sprite2", UIFramework.GetObjectName(Id(b)));
				}
			});
		}

		[Fact]
		public void DragMovesOrCopiesObjectsButNotUnderThemselves()
		{
			Ui.Run(main =>
			{
				TreeNode parent = Create(main, "Sprite"), child = Create(main, "Text"), other = Create(main, "Sprite");
				UIFramework.SetObjectPropertyValue(Id(other), "X", "12");

				// Dropping child on parent moves it both in the engine and in the tree.
				Ui.Call(main, "ObjectTreeDragDrop", main.ObjectTree, DropOn(new ArrayList { child }, parent));
				Assert.Equal(Id(parent), UIFramework.GetObjectParent(Id(child)));
				Assert.Same(parent, child.Parent);

				// The copy gets a new id, comes after child among parent's children and keeps X at
				// 12, while the source stays a root.
				Ui.Call(main, "CopyObjects", DropOn(new ArrayList { other }, parent), parent, Id(parent), parent.Nodes);
				string copy = Id(parent.Nodes[1]);
				Assert.NotEqual(Id(other), copy);
				Assert.Equal(new[] { Id(child), copy }, UIFramework.GetObjectChildren(Id(parent)));
				Assert.Equal("12", UIFramework.GetObjectPropertyValue(copy, "X"));
				Assert.Null(other.Parent);

				// A parent dropped on its own child gets no drop effect. Dropping it anyway leaves
				// it a root in the same tree.
				DragEventArgs under = DropOn(new ArrayList { parent }, child);
				Ui.Call(main, "ObjectTreeDragOver", main.ObjectTree, under);
				Assert.Equal(DragDropEffects.None, under.Effect);
				Ui.Call(main, "ObjectTreeDragDrop", main.ObjectTree, DropOn(new ArrayList { parent }, child));
				Assert.Equal("", UIFramework.GetObjectParent(Id(parent)));
				Assert.Same(main.ObjectTree, parent.TreeView);
				Assert.Null(parent.Parent);
			});
		}

		[Fact]
		public void WindowsMenuSizesAndMovesTheWindows()
		{
			Ui.Run(main =>
			{
				// menuItem17 sizes the render view's client area to 640 by 480.
				Menu(main, "menuItem17");
				Assert.Equal(new Size(640, 480), Ui.Get<RenderView>(main, "renderView").ClientSize);

				ObjectTrees objects = Ui.Get<ObjectTrees>(main, "objectsWindow");
				// menuItem38 moves the objects panel into its own window and shows that window.
				Menu(main, "menuItem38");
				Assert.Same(objects, objects.ObjectsWindowPanel.Parent);
				Assert.True(objects.Visible);

				// The detached windows get their stored bounds back whole, here from Rearrange.
				PropertyGridWindow properties = Ui.Get<PropertyGridWindow>(main, "propertyWindow");
				objects.Bounds = new Rectangle(700, 300, 250, 500);
				properties.Bounds = new Rectangle(1200, 300, 220, 600);
				// Rearrange moves the windows to fixed places and keeps their sizes.
				Menu(main, "menuItem41");
				Assert.Equal(new Rectangle(50, 50, 250, 500), objects.Bounds);
				Assert.Equal(new Rectangle(150, 150, 220, 600), properties.Bounds);
				Assert.Equal(200, Ui.Get<WindowDrag>(main, "dragView").Left);

				// With the WorkSpace window closed, the main window is still activated.
				Ui.Get<WindowDrag>(main, "dragView").Close();
				// Activation must not fail while dragView is closed.
				Ui.Call(main, "MainForm_Activated", main, EventArgs.Empty);

				// menuItem37 puts the panel back into the main form's ObjectsPanel.
				Menu(main, "menuItem37");
				Assert.Same(Ui.Get<Panel>(main, "ObjectsPanel"), objects.ObjectsWindowPanel.Parent);
			});
		}

		[Fact]
		public void HelpHandsTheAddressToXdgOpen()
		{
			string bin = Path.Combine(Ui.TempDir, "bin"), log = Path.Combine(Ui.TempDir, "opened.txt");
			Directory.CreateDirectory(bin);
			File.Delete(log);
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + log + "'\n");
			Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			// The bin folder goes first on PATH, with ':' as the Unix separator, so the Help item
			// starts that script.
			Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			try
			{
				Ui.Run(main =>
				{
					Menu(main, "menuItem36");
					// The address is written by a separate process, so the log is polled until it
					// holds text.
					Ui.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Length > 0);
				});
				Assert.Equal("http://www.editorhelp.example/editor/index.html", File.ReadAllText(log).Trim());
			}
			finally
			{
				// PATH is restored even if the test fails.
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}
	}
}
