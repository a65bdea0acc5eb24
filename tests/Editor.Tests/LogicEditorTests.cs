/*
 * Drives the logic editor of a LogicGroup through its private event handlers, as mouse, keyboard
 * and drag input would, and checks the result in the editor's controls and in the engine through
 * UIFramework. Each test builds a Scene: a group, a Sprite and a Text in the object tree, the
 * group's editor opened, and both objects dropped on its canvas as boxes. Helpers turn a drag
 * between handles into a link, a context-menu click into an input toggle, and a press and release
 * into a box click. The tests cover linking, link text and deletion, the box menu, and keeping the
 * layout through saving and loading.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Editor;
using Xunit;
using static Editor.Tests.MainFormTests;

namespace Editor.Tests
{
	public class LogicEditorTests
	{
		/// <summary>
		/// A LogicGroup, a Sprite and a Text; the group's editor opened as a double-click opens it,
		/// with the Sprite and the Text dropped on its canvas.
		/// </summary>
		private class Scene
		{
			/// <summary>
			/// These are tree nodes from MainFormTests.Create. Their ObjectProxy tags give the
			/// engine ids used in every UIFramework query.
			/// </summary>
			public TreeNode Group, Sprite, Text;
			public LogicEditor Editor;
			public LogicManager Manager;
			public LogicObject SpriteBox, TextBox;

			/// <summary>
			/// The order matters: boxes can only be dropped after Open has fetched the editor and
			/// its manager.
			/// </summary>
			public Scene(MainForm main)
			{
				Group = Create(main, "LogicGroup");
				Sprite = Create(main, "Sprite");
				Text = Create(main, "Text");
				Open(main);
				SpriteBox = Drop(Sprite, 20, 40);
				TextBox = Drop(Text, 300, 40);
			}

			/// <summary>
			/// This reassigns Editor and Manager, so after a reload the Scene points at the new
			/// editor. SpriteBox and TextBox still hold the old boxes, and only their logic names
			/// stay useful.
			/// </summary>
			public void Open(MainForm main)
			{
				Editor = main.GetLogicEditor(Id(Group));
				Editor.Show();
				Manager = Ui.Get<LogicManager>(Editor, "m_LogicManager");
			}

			public LogicObject Drop(TreeNode node, int x, int y)
			{
				// The drop event carries screen coordinates, so the canvas point is converted
				// first. For example, (20, 40) on a canvas whose client origin is at screen (100,
				// 200) gives (120, 240).
				Point p = Manager.m_Background.PointToScreen(new Point(x, y));
				Ui.Call(Editor, "LogicBackground_DragDrop", Manager.m_Background, new DragEventArgs(new DataObject(new ArrayList { node }), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.Copy));
				// This relies on the new box being the last entry in GetLogicObjects once the drop
				// has been handled.
				return (LogicObject)Manager.GetLogicObjects()[Manager.GetLogicObjects().Count - 1];
			}

			public string[] Links(LogicObject box, string output)
			{
				// Link targets are read from the engine, not the editor. The tests treat a null
				// result as an output with no links.
				return UIFramework.GetObjectEventLinks(Id(Group), box.m_LogicName, output);
			}
		}

		/// <summary>
		/// A drag from one handle released over another.
		/// </summary>
		private static void Link(LogicObjectLinker from, LogicObjectLinker to)
		{
			// The release point is relative to the source handle. Adding the offset between the
			// two handles to the press point (2, 2) lands the release inside the target handle.
			Ui.Call(from, "m_MethodPanel_MouseDown", from.m_MethodPanel, new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
			Ui.Call(from, "m_MethodPanel_MouseUp", from.m_MethodPanel, new MouseEventArgs(MouseButtons.Left, 1, to.m_MethodPanel.Left - from.m_MethodPanel.Left + 2, to.m_MethodPanel.Top - from.m_MethodPanel.Top + 2, 0));
		}

		/// <summary>
		/// The box's context menu as the manager builds it, and a click on one of its input events.
		/// </summary>
		private static void ToggleInput(LogicManager manager, LogicObject box, string input)
		{
			// ResetMenu builds the menu a box shows, with item 0 taken as the submenu of input
			// events. Single fails the test if the input name is missing or repeated.
			ContextMenu menu = manager.ResetMenu(box, new EventHandler(box.MenuInputOutput_Input), new EventHandler(box.MenuInputOutput_Output), new EventHandler(box.MenuInvoke_Output));
			menu.MenuItems[0].MenuItems.Cast<MenuItem>().Single(m => m.Text == input).PerformClick();
		}

		private static void ClickBox(LogicObject box)
		{
			// The press and release happen at the same point, so the box is selected without being
			// moved.
			Ui.Call(box, "LogicPanelObjectInstance_MouseDown", box.m_LogicPanel, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			Ui.Call(box, "LogicPanelObjectInstance_MouseUp", box.m_LogicPanel, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
		}

		[Fact]
		public void DroppedObjectsGetHandlesAndLinkFromOutputToInput()
		{
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				// The Text box lists its inputs in this order. The handles sit on the canvas
				// itself: inputs to the left of the box, outputs to the right.
				Assert.Equal(new[] { "Show", "Hide", "SetText" }, s.TextBox.m_InputMethods.Cast<LogicObjectLinker>().Select(l => l.m_OutputInputName));
				Assert.Equal(new[] { "Clicked" }, s.SpriteBox.m_OutputMethods.Cast<LogicObjectLinker>().Select(l => l.m_OutputInputName));
				Assert.Same(s.Manager.m_Background, s.TextBox.m_LogicPanel.Parent);
				Assert.Same(s.Manager.m_Background, s.TextBox.GetLogicLinker("SetText").m_MethodPanel.Parent);
				Assert.True(s.TextBox.GetLogicLinker("SetText").m_MethodPanel.Right <= s.TextBox.m_LogicPanel.Left);
				Assert.True(s.SpriteBox.GetLogicLinker("Clicked").m_MethodPanel.Left >= s.SpriteBox.m_LogicPanel.Right);
				// The editor's name list is expected in sorted order, so the engine ids are
				// ordered before the comparison.
				Assert.Equal(UIFramework.GetLogicObjectInstanceIds(Id(s.Group)).OrderBy(i => i), s.Editor.VisualNames.Items.Cast<string>());
				Assert.Equal(Id(s.Text), UIFramework.GetObjectIdByLogicInstanceId(Id(s.Group), s.TextBox.m_LogicName));

				// The group's own node may not be dropped into it.
				Func<TreeNode, DragDropEffects> dragOver = node =>
				{
					// The handler sets Effect on the arguments it is given, so the lambda reads
					// the effect back after the call.
					DragEventArgs e = new DragEventArgs(new DataObject(new ArrayList { node }), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy);
					Ui.Call(s.Editor, "LogicBackground_DragOver", s.Manager.m_Background, e);
					return e.Effect;
				};
				Assert.Equal(DragDropEffects.None, dragOver(s.Group));
				Assert.Equal(DragDropEffects.All, dragOver(s.Sprite));

				LogicObjectLinker clicked = s.SpriteBox.GetLogicLinker("Clicked");
				Link(clicked, s.TextBox.GetLogicLinker("SetText"));
				// The engine stores a link as the target box's logic name and the input name
				// joined by a dot.
				Assert.Equal(new[] { s.TextBox.m_LogicName + ".SetText" }, s.Links(s.SpriteBox, "Clicked"));
				// The link's diamond is the one entry in the source handle's link list, and its
				// panel is placed on the canvas.
				Assert.Same(s.Manager.m_Background, ((LogicLinkDiamond)clicked.m_LinksLogic.Cast<object>().Single()).m_ClickPanel.Parent);

				// The engine refuses the same link again, and a box may not link to itself.
				Link(clicked, s.TextBox.GetLogicLinker("SetText"));
				Assert.Single(clicked.m_LinksLogic.Cast<object>());
				// Linking a box's output to its own input must bring up something that Dismissing
				// closes, and the engine must be left with no link.
				Assert.NotNull(Ui.Dismissing(() => Link(s.TextBox.GetLogicLinker("Clicked"), s.TextBox.GetLogicLinker("Show"))));
				Assert.Null(s.Links(s.TextBox, "Clicked"));
			});
		}

		[Fact]
		public void ALinksTextIsKeptAndTheLinkCanBeDeleted()
		{
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				LogicObjectLinker clicked = s.SpriteBox.GetLogicLinker("Clicked");
				Link(clicked, s.TextBox.GetLogicLinker("SetText"));
				// The first and only link from Clicked is the diamond that is clicked below.
				LogicLinkDiamond diamond = (LogicLinkDiamond)clicked.m_LinksLogic[0];

				// Pressing the diamond selects the link and enables the editor's link-text box.
				Ui.Call(diamond, "LogicLinkDiamond_MouseDown", diamond.m_ClickPanel, new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
				TextBox text = Ui.Get<TextBox>(s.Editor, "LogicLinkText");
				Assert.True(text.Enabled);
				text.Text = "Game over";
				// Clicking a box takes the selection off the link and disables the text box. By
				// then the typed text must be stored in the engine as the link's input data.
				ClickBox(s.TextBox);
				Assert.False(text.Enabled);
				Assert.Equal("Game over", UIFramework.GetObjectInputEventData(Id(s.Group), s.SpriteBox.m_LogicName, "Clicked", s.TextBox.m_LogicName, "SetText"));

				// The same link clicked again takes the highlight from the box, so Delete deletes no box.
				Ui.Call(diamond, "LogicLinkDiamond_MouseDown", diamond.m_ClickPanel, new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
				Assert.Null(s.Manager.GetHighlightedObject());
				// With nothing highlighted, Delete must leave both boxes in place.
				Ui.Call(s.Editor, "LogicEditor_KeyUp", s.Editor, new KeyEventArgs(Keys.Delete));
				Assert.Equal(2, s.Manager.GetLogicObjects().Count);

				// Deleting from the diamond's menu clears the link in the engine and in the
				// handle's list, and takes the diamond off the canvas.
				diamond.deleteFromMenu(null, EventArgs.Empty);
				Assert.Null(s.Links(s.SpriteBox, "Clicked"));
				Assert.Empty(clicked.m_LinksLogic);
				Assert.Null(diamond.m_ClickPanel.Parent);
			});
		}

		[Fact]
		public void ObjectMenuHidesInvokesAndDeletes()
		{
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				// Toggling an input off marks its handle as not visible and hides its panel.
				ToggleInput(s.Manager, s.SpriteBox, "Hide");
				Assert.False(s.SpriteBox.GetLogicLinker("Hide").m_Visible);
				Assert.False(s.SpriteBox.GetLogicLinker("Hide").m_MethodPanel.Visible);

				Link(s.SpriteBox.GetLogicLinker("Clicked"), s.TextBox.GetLogicLinker("SetText"));
				// The link data is set in the engine directly, so invoking Clicked should pass
				// "Go" to the Text object's SetText.
				UIFramework.SetObjectInputEventDataValue(Id(s.Group), s.SpriteBox.m_LogicName, "Clicked", s.TextBox.m_LogicName, "SetText", "Go");
				Click(main.ObjectTree, s.Text);
				s.SpriteBox.MenuInvoke_Output(null, EventArgs.Empty);
				// The change reaches the proxy later, so its Text property is polled until it
				// reads "Go".
				Ui.WaitFor(() => ((ObjectProxy)s.Text.Tag).GetProperty("Text") == "Go");

				// Cancel in the shared colour dialog leaves the box's colour.
				Color normal = s.SpriteBox.m_ColorStateNormal;
				s.Manager.m_ColorDialog.Color = Color.Orange;
				// The colour command acts on the highlighted box, so the Sprite is highlighted
				// first.
				s.Manager.SetHighlighted(s.SpriteBox);
				Assert.NotNull(Ui.Dismissing(() => Ui.Call(s.Manager, "MenuColorSelected_Click", null, EventArgs.Empty)));
				Assert.Equal(normal, s.SpriteBox.m_ColorStateNormal);

				// MenuDelete_Click removes the highlighted Sprite's panel, its name in the editor,
				// its engine instance and its links.
				s.Manager.MenuDelete_Click(null, EventArgs.Empty);
				Assert.Null(s.SpriteBox.m_LogicPanel.Parent);
				Assert.Equal(new[] { s.TextBox.m_LogicName }, s.Editor.VisualNames.Items.Cast<string>());
				Assert.Equal(new[] { s.TextBox.m_LogicName }, UIFramework.GetLogicObjectInstanceIds(Id(s.Group)));
				Assert.Null(s.Links(s.SpriteBox, "Clicked"));

				s.Manager.SetHighlighted(s.TextBox);
				// Delete in the editor removes the last box. With no boxes left, the engine
				// returns null, not an empty list, for the group's instances.
				Ui.Call(s.Editor, "LogicEditor_KeyUp", s.Editor, new KeyEventArgs(Keys.Delete));
				Assert.Empty(s.Manager.GetLogicObjects());
				Assert.Empty(s.Editor.VisualNames.Items);
				Assert.Null(UIFramework.GetLogicObjectInstanceIds(Id(s.Group)));

				UIFramework.SetObjectName(Id(s.Group), "Doors");
				// F5 refreshes the editor, which rereads the group's new name into the title.
				Ui.Call(s.Editor, "LogicEditor_KeyUp", s.Editor, new KeyEventArgs(Keys.F5));
				Assert.Equal("Logic Editor - Doors", s.Editor.Text);
			});
		}

		[Fact]
		public void TheLayoutIsKeptWithTheScene()
		{
			string file = Path.Combine(Ui.TempDir, "logic.txt");
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				Link(s.SpriteBox.GetLogicLinker("Clicked"), s.TextBox.GetLogicLinker("SetText"));
				// Position, colour, a hidden input, zoom and window bounds are all set here, so
				// each one can be checked after the round trip through the file.
				s.SpriteBox.m_OriginalPosition = new Point(200, 90);
				s.SpriteBox.m_ColorStateNormal = Color.FromArgb(250, 160, 20);
				ToggleInput(s.Manager, s.TextBox, "Hide");
				// The panel width is taken at scale 0.5, and an F5 refresh must keep it unchanged.
				s.Editor.SetScale(0.5f);
				int width = s.SpriteBox.m_LogicPanel.Width;
				Ui.Call(s.Editor, "LogicEditor_KeyUp", s.Editor, new KeyEventArgs(Keys.F5));
				Assert.Equal(width, s.SpriteBox.m_LogicPanel.Width);
				s.Editor.Bounds = new Rectangle(30, 40, 700, 500);
				// The editor is closed before the scene is saved, reset and loaded again from the
				// file.
				s.Editor.Close();

				Assert.True(UIFramework.SaveToFile(file, false));
				Ui.Call(main, "ResetAll");
				Ui.Call(main, "LoadLevel", file);

				// After the reload the old nodes are gone. The group is again the first root node,
				// and Open fetches its new editor.
				s.Group = main.ObjectTree.Nodes[0];
				s.Open(main);
				// The boxes are found again by their logic names, which are kept in the file.
				LogicObject sprite = s.Manager.GetObjectByLogicInstanceID(s.SpriteBox.m_LogicName);
				LogicObject text = s.Manager.GetObjectByLogicInstanceID(s.TextBox.m_LogicName);
				Assert.Equal(new Point(200, 90), sprite.m_OriginalPosition);
				// Colours are compared as ARGB values, because Color equality also compares how
				// the colour was created, not only its components.
				Assert.Equal(Color.FromArgb(250, 160, 20).ToArgb(), sprite.m_LogicPanel.BackColor.ToArgb());
				Assert.False(text.GetLogicLinker("Hide").m_Visible);
				Assert.Same(text.GetLogicLinker("SetText"), sprite.GetLogicLinker("Clicked").m_LinkingTo.Cast<object>().Single());
				// Scale 0.5 shows as 50 on the zoom track bar.
				Assert.Equal(50, Ui.Get<TrackBar>(s.Editor, "LogicEditorScroll").Value);
				Assert.Equal(width, sprite.m_LogicPanel.Width);
				Assert.Equal(new Rectangle(30, 40, 700, 500), s.Editor.Bounds);

				// A box dragged while zoomed stays where it was dropped through F5.
				Ui.Call(sprite, "LogicPanelObjectInstance_MouseDown", sprite.m_LogicPanel, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				// A press at (5, 5) and a release at (45, 5) drag the box 40 pixels right at the
				// current zoom. After F5 its left edge may differ by one pixel.
				Ui.Call(sprite, "LogicPanelObjectInstance_MouseUp", sprite.m_LogicPanel, new MouseEventArgs(MouseButtons.Left, 1, 45, 5, 0));
				int left = sprite.m_LogicPanel.Left;
				Ui.Call(s.Editor, "LogicEditor_KeyUp", s.Editor, new KeyEventArgs(Keys.F5));
				Assert.InRange(sprite.m_LogicPanel.Left, left - 1, left + 1);
			});
		}

		[Fact]
		public void FileSaveKeepsTheLayoutOfAnOpenEditor()
		{
			string file = Path.Combine(Ui.TempDir, "logic-save.txt");
			// The file is deleted first, so File.Exists only turns true once this save has written
			// it.
			File.Delete(file);
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				s.SpriteBox.m_OriginalPosition = new Point(200, 90);
				Ui.Set(main, "m_SaveFile", file);
				Ui.Get<MenuItem>(main, "menuItem42").PerformClick();
				// The save has finished once the file exists and WaitTimer has stopped.
				Ui.WaitFor(() => File.Exists(file) && !Ui.Get<Timer>(main, "WaitTimer").Enabled);

				Ui.Call(main, "ResetAll");
				// m_SaveFile is cleared before LoadLevel, because with a file open LoadLevel
				// restarts the editor instead, as a MainFormTests test shows.
				Ui.Set(main, "m_SaveFile", "");
				Ui.Call(main, "LoadLevel", file);
				string group = Id(main.ObjectTree.Nodes[0]);
				// An open editor's layout is stored as object metadata: SAVED on the group, and X
				// and Y under the group id joined to the box's logic name.
				Assert.Equal("1", UIFramework.GetObjectMetaData(group, "SAVED"));
				Assert.Equal("200", UIFramework.GetObjectMetaData(group + s.SpriteBox.m_LogicName, "X"));
				Assert.Equal("90", UIFramework.GetObjectMetaData(group + s.SpriteBox.m_LogicName, "Y"));
			});
		}
	}
}
