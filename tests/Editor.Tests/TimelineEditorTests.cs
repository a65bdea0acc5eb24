/*
 * Drives the timeline editor through its private handlers and checks each edit on both sides, in
 * the editor's own tracks and keys and in the engine's timeline data. Scene builds one Timeline
 * and two Sprites, opens the editor, and offers drop, row lookup and track creation as the menus
 * would do them. The static helpers read a track's private key list, selection and control by
 * reflection. Mouse turns a time into a pixel with the track's own `timeToX`, so the tests name
 * times rather than coordinates. The tests cover dropping and removing objects, then key
 * selection, snapping, menus and deletion. Later tests cover property-grid edits, the toolbar,
 * slider, time box and rescale dialog, and save and reload.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Editor;
using Xunit;
using static Editor.Tests.MainFormTests;

namespace Editor.Tests
{
	public class TimelineEditorTests
	{
		/// <summary>
		/// A Timeline and two Sprites, the timeline's editor opened as a double-click opens it.
		/// Tracks and keys are the editor's own nested classes, reached by reflection.
		/// </summary>
		private class Scene
		{
			public MainForm Main;
			public TreeNode Timeline, A, B;
			public TimelineEditor Editor;

			/// <summary>
			/// Create comes from MainFormTests through the static import. It adds each object to
			/// the scene, so A and B are the first and second Sprite.
			/// </summary>
			public Scene(MainForm main)
			{
				Main = main;
				Timeline = Create(main, "Timeline");
				A = Create(main, "Sprite");
				B = Create(main, "Sprite");
				Open();
			}

			public string Id { get { return MainFormTests.Id(Timeline); } }

			public void Open()
			{
				// ShowTimelineEditor registers the editor in `m_TimelineWindows` under the
				// timeline's id, and the next line reads it back from there.
				Main.ShowTimelineEditor((ObjectProxy)Timeline.Tag);
				Editor = (TimelineEditor)Ui.Get<Hashtable>(Main, "m_TimelineWindows")[Id];
			}

			public void Drop(params TreeNode[] nodes)
			{
				// Calls the drop handler directly with an ArrayList of tree nodes as the data, so
				// no real drag takes place. Coordinates and key state are zero.
				Ui.Call(Editor, "treeView1_DragDrop", Editor.treeView1, new DragEventArgs(new DataObject(new ArrayList(nodes)), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
			}

			public TreeNode Row(TreeNode obj)
			{
				// Single throws when the object has no row or more than one, so every lookup also
				// checks that the editor keeps one row per object.
				return Editor.treeView1.Nodes.Cast<TreeNode>().Single(n => ((ObjectProxy)n.Tag).objectId == MainFormTests.Id(obj));
			}

			/// <summary>
			/// The object's menu, Add Property.
			/// </summary>
			public object AddTrack(TreeNode obj, string property)
			{
				// The menu handler acts on CurrentContextNode, so that node is set first, and the
				// MenuItem's text names the property.
				Ui.Set(Editor, "CurrentContextNode", Row(obj));
				Ui.Call(Editor, "ContextMenuAddProperty", new MenuItem(property), EventArgs.Empty);
				// Takes the new track to be the object row's last child.
				return Row(obj).Nodes.Cast<TreeNode>().Last().Tag;
			}

			public float[] EngineTimes(TreeNode obj, string property)
			{
				string[] times = UIFramework.GetTimelinePropertyKeyTimes(Id, MainFormTests.Id(obj), property);
				// The engine returns times as strings, or null when there is no such track; null
				// becomes an empty array. The parsed values are cast to float so they compare with
				// the editor's float keys.
				return times == null ? new float[0] : times.Select(t => (float)double.Parse(t)).ToArray();
			}

			public string[] EngineValues(TreeNode obj, string property)
			{
				return UIFramework.GetTimelinePropertyKeyValues(Id, MainFormTests.Id(obj), property);
			}
		}

		private static SortedList Keys(object track)
		{
			// Each track keeps its keys in a SortedList keyed by float time, so Times returns them
			// in ascending order.
			return Ui.Get<SortedList>(track, "keys");
		}

		private static float[] Times(object track)
		{
			return Keys(track).Keys.Cast<float>().ToArray();
		}

		private static object Key(object track, float time)
		{
			return Keys(track)[time];
		}

		private static void SetProperty(object target, string name, object value)
		{
			target.GetType().GetProperty(name).SetValue(target, value);
		}

		private static Control TrackControl(object track)
		{
			return Ui.Get<Control>(track, "control");
		}

		private static void Mouse(object track, string handler, MouseButtons button, float time, int dy = 0)
		{
			Control control = TrackControl(track);
			// The event goes to the pixel for `time`, at the control's vertical middle shifted by
			// `dy`, with a click count of 1.
			int x = (int)Ui.Call(track, "timeToX", time);
			Ui.Call(track, handler, control, new MouseEventArgs(button, 1, x, control.Height / 2 + dy, 0));
		}

		private static object[] SelectedKeys(object track)
		{
			// Copies the selection into an array, so the result does not change when the track's
			// selection changes later.
			return Ui.Get<ArrayList>(track, "SelectedKeys").ToArray();
		}

		[Fact]
		public void DroppedObjectsTakeTracksThatCanBeRemoved()
		{
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				s.Drop(s.A, s.B);
				// Rows take the object tree's names in drop order.
				Assert.Equal(new[] { "Sprite1", "Sprite2" }, s.Editor.treeView1.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { Id(s.A), Id(s.B) }, UIFramework.GetTimelineObjects(s.Id));

				UIFramework.SetObjectPropertyValue(Id(s.A), "X", "7");
				// The object is clicked before the track is added. The new track's keys at 0 and 1
				// both take the object's current X of 7.
				Click(main.ObjectTree, s.A);
				object x = s.AddTrack(s.A, "X");
				Assert.Equal(new[] { "X" }, UIFramework.GetTimelineObjectProperties(s.Id, Id(s.A)));
				Assert.Equal(new float[] { 0, 1 }, s.EngineTimes(s.A, "X"));
				Assert.Equal(new[] { "7", "7" }, s.EngineValues(s.A, "X"));
				Assert.Equal(new float[] { 0, 1 }, Times(x));

				Ui.Set(s.Editor, "CurrentContextNode", s.Row(s.A).Nodes[0]);
				s.Editor.DeleteObjectProperty(null, EventArgs.Empty);
				// Once the last track is removed, the engine returns null for the property list
				// rather than an empty array.
				Assert.Null(UIFramework.GetTimelineObjectProperties(s.Id, Id(s.A)));
				Assert.Empty(s.Row(s.A).Nodes);

				Ui.Set(s.Editor, "CurrentContextNode", s.Row(s.B));
				s.Editor.DeleteObject(null, EventArgs.Empty);
				Assert.Equal(new[] { Id(s.A) }, UIFramework.GetTimelineObjects(s.Id));
				Assert.Single(s.Editor.treeView1.Nodes);

				// Delete with a row selected removes it, and the selected keys of the rows after it.
				s.Drop(s.B);
				object bx = s.AddTrack(s.B, "X");
				// A left press at time 1 selects B's key there. Deleting row A below then also
				// removes this key, leaving only time 0.
				Mouse(bx, "control_MouseDown", MouseButtons.Left, 1);
				s.Editor.treeView1.SelectedNode = s.Row(s.A);
				Ui.Call(s.Editor, "keyUp", s.Editor.treeView1, new KeyEventArgs(System.Windows.Forms.Keys.Delete));
				Assert.Equal(new[] { Id(s.B) }, UIFramework.GetTimelineObjects(s.Id));
				Assert.Equal(new float[] { 0 }, Times(bx));
			});
		}

		[Fact]
		public void KeysAreSelectedMovedWithSnapAddedFromTheMenusAndDeleted()
		{
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				s.Drop(s.A);
				object x = s.AddTrack(s.A, "X");

				// A left press and release at time 1 selects that key, and the editor's property
				// grid then shows it.
				Mouse(x, "control_MouseDown", MouseButtons.Left, 1);
				Mouse(x, "control_MouseUp", MouseButtons.Left, 1);
				Assert.Same(Key(x, 1), SelectedKeys(x).Single());
				Assert.Same(Key(x, 1), Ui.Get<PropertyGrid>(s.Editor, "propertyGrid1").SelectedObjects.Single());

				// A right drag moves the selected keys; with snap on, to a multiple of 0.1.
				s.Editor.checkBox1.Checked = true;
				// The right press at 1 grabs the selected key, and the moves take it to 0.68. Snap
				// rounds 0.68 to 0.7, checked to four places.
				Mouse(x, "control_MouseDown", MouseButtons.Right, 1);
				Mouse(x, "control_MouseMove", MouseButtons.Right, 0.999f);
				Mouse(x, "control_MouseMove", MouseButtons.Right, 0.68f);
				Mouse(x, "control_MouseUp", MouseButtons.Right, 0.68f);
				float moved = Times(x)[1];
				Assert.Equal(0.7, moved, 4);
				Assert.Equal(new[] { 0, moved }, s.EngineTimes(s.A, "X"));

				// The menus of a right click on the track.
				UIFramework.SetObjectPropertyValue(Id(s.A), "X", "42");
				((ObjectProxy)s.A.Tag).SetProperty("X", "42");
				// A right press at 0.3 gives the time for AddInterpKey. The keys are then 0, 0.3
				// and 0.7, so index 1 is the new key.
				Mouse(x, "control_MouseDown", MouseButtons.Right, 0.3f, 3);
				Ui.Call(x, "AddInterpKey", null, EventArgs.Empty);
				float added = Times(x)[1];
				Assert.Equal(0.3, added, 2);
				Assert.Equal("42", s.EngineValues(s.A, "X")[1]);

				Ui.Call(x, "ClearSelection");
				// After the selection is cleared, a left press at 0 selects only the first key.
				// SetValFromObjectSelectedKey copies the object's 42 into that key.
				Mouse(x, "control_MouseDown", MouseButtons.Left, 0);
				Ui.Call(x, "SetValFromObjectSelectedKey", null, EventArgs.Empty);
				Assert.Equal("42", s.EngineValues(s.A, "X")[0]);
				UIFramework.SetObjectPropertyValue(Id(s.A), "X", "5");
				// SetObjectFromValSelectedKey goes the other way: the key's 42 overwrites the 5
				// just set on the object.
				Ui.Call(x, "SetObjectFromValSelectedKey", null, EventArgs.Empty);
				Assert.Equal("42", UIFramework.GetObjectPropertyValue(Id(s.A), "X"));
				// Removes the key at 0 and empties the selection, leaving the added and the moved
				// keys.
				Ui.Call(x, "DeleteSelectedKeys", null, EventArgs.Empty);
				Assert.Equal(new[] { added, moved }, s.EngineTimes(s.A, "X"));
				Assert.Empty(SelectedKeys(x));

				Mouse(x, "control_MouseDown", MouseButtons.Left, added);
				// With a key selected, Delete on the tree removes that key from both the engine
				// and the track.
				Ui.Call(s.Editor, "keyUp", s.Editor.treeView1, new KeyEventArgs(System.Windows.Forms.Keys.Delete));
				Assert.Equal(new[] { moved }, s.EngineTimes(s.A, "X"));
				Assert.Equal(new[] { moved }, Times(x));

				// With only a key at time zero left, a key added halfway along is at half a second.
				Ui.Call(x, "AddKey", 0f, "5", true);
				Mouse(x, "control_MouseDown", MouseButtons.Left, moved);
				Ui.Call(x, "DeleteSelectedKeys", null, EventArgs.Empty);
				s.Editor.RefreshNodes();
				// Pressing at half the control's width, with only the key at 0 left, places
				// AddInterpKey at 0.5.
				Ui.Call(x, "control_MouseDown", TrackControl(x), new MouseEventArgs(MouseButtons.Right, 1, TrackControl(x).Width / 2, TrackControl(x).Height / 2 + 3, 0));
				Ui.Call(x, "AddInterpKey", null, EventArgs.Empty);
				Assert.Equal(0.5, Times(x)[1], 2);
			});
		}

		[Fact]
		public void GridEditsOfKeysAndTracksGoToTheEngine()
		{
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				s.Drop(s.A);
				object x = s.AddTrack(s.A, "X");
				PropertyGrid grid = Ui.Get<PropertyGrid>(s.Editor, "propertyGrid1");

				// The grid sets the key, then raises the event with the new value as e.OldValue, as
				// Mono's does.
				object key = Key(x, 1);
				// The key is set by reflection first and the handler is called afterwards, the
				// order the comment above describes.
				grid.SelectedObject = key;
				SetProperty(key, "Value", "200");
				Ui.Call(s.Editor, "propertyGrid1_PropertyValueChanged", grid, Changed("Value", "200", "200"));
				SetProperty(key, "Time", 0.4f);
				Ui.Call(s.Editor, "propertyGrid1_PropertyValueChanged", grid, Changed("Time", 0.4f, 0.4f));
				// Moving the key from 1 to 0.4 reaches the engine. The values are 0 at time 0,
				// Sprite's starting X, and 200 at 0.4.
				Assert.Equal(new[] { 0, 0.4f }, s.EngineTimes(s.A, "X"));
				Assert.Equal(new[] { 0, 0.4f }, Times(x));
				Assert.Equal(new[] { "0", "200" }, s.EngineValues(s.A, "X"));

				// A time that another key has is refused and the key keeps its own.
				SetProperty(key, "Time", 0f);
				Ui.Call(s.Editor, "propertyGrid1_PropertyValueChanged", grid, Changed("Time", 0f, 0f));
				// Time 0 is already taken by the first key, so the handler puts 0.4 back on this
				// key.
				Assert.Equal(0.4f, (float)key.GetType().GetProperty("Time").GetValue(key));
				Assert.Equal(new[] { 0, 0.4f }, s.EngineTimes(s.A, "X"));
				Assert.Equal(new[] { 0, 0.4f }, Times(x));

				// Values between keys interpolate, unless the track is Discrete.
				UIFramework.SetTimelineTime(s.Id, 0.2f);
				// At 0.2, halfway between 0 (value 0) and 0.4 (value 200), linear interpolation
				// gives 100.
				Assert.Equal("100", UIFramework.GetObjectPropertyValue(Id(s.A), "X"));
				grid.SelectedObject = x;
				// InterpolationType is an enum declared by the track class, so its value is parsed
				// from the property's own type.
				SetProperty(x, "InterpolationType", Enum.Parse(x.GetType().GetProperty("InterpolationType").PropertyType, "Discrete"));
				Ui.Call(s.Editor, "propertyGrid1_PropertyValueChanged", grid, Changed("InterpolationType", x.GetType().GetProperty("InterpolationType").GetValue(x), null));
				UIFramework.SetTimelineTime(s.Id, 0.2f);
				// With Discrete, time 0.2 keeps the earlier key's value of 0.
				Assert.Equal("0", UIFramework.GetObjectPropertyValue(Id(s.A), "X"));
			});
		}

		[Fact]
		public void ToolbarTimeSliderAndTimeBoxAndRescale()
		{
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				s.Drop(s.A);
				object x = s.AddTrack(s.A, "X");
				// The keys are now 0 with value 0, 0.25 with value 50 and 1 with value 200.
				UIFramework.SetTimelineKeyValue(s.Id, Id(s.A), "X", 1, "200");
				Ui.Call(x, "AddKey", 0.25f, "50", true);
				Ui.Call(s.Editor, "RefreshNodes");
				// Finds a toolbar button by its text; Single throws if no button or more than one
				// has that text.
				Func<string, ToolBarButtonClickEventArgs> button = text => new ToolBarButtonClickEventArgs(Ui.Get<ToolBar>(s.Editor, "toolBar1").Buttons.Cast<ToolBarButton>().Single(b => b.Text == text));

				Ui.Call(s.Editor, "ToolbarButtonClicked", null, button("Start"));
				// Start and Stop toggle the timeline's engine property Playing, read back as
				// "True" and "False".
				Assert.Equal("True", UIFramework.GetObjectPropertyValue(s.Id, "Playing"));
				Ui.Call(s.Editor, "ToolbarButtonClicked", null, button("Stop"));
				Assert.Equal("False", UIFramework.GetObjectPropertyValue(s.Id, "Playing"));

				// A second AddEventTrack changes nothing.
				Ui.Call(s.Editor, "ToolbarButtonClicked", null, button("AddEventTrack"));
				Ui.Call(s.Editor, "ToolbarButtonClicked", null, button("AddEventTrack"));
				// The event track holds two keys, TimelineStarted and TimelineEnded, and the
				// timeline row has only one child track.
				Assert.Equal(new[] { "TimelineStarted", "TimelineEnded" }, s.EngineValues(s.Timeline, "Event"));
				Assert.Single(s.Row(s.Timeline).Nodes);

				Click(main.ObjectTree, s.A);
				// Slider value 50 is time 0.5. Between 0.25 (value 50) and 1 (value 200) this
				// gives 50 + (0.25 / 0.75) × 150 = 100.
				Ui.Get<TrackBar>(s.Editor, "trackBar1").Value = 50;
				Assert.Equal("100", UIFramework.GetObjectPropertyValue(Id(s.A), "X"));
				// The proxy's copy updates only after UI messages are handled, so WaitFor pumps
				// messages until it reads 100.
				Ui.WaitFor(() => ((ObjectProxy)s.A.Tag).GetProperty("X") == "100");

				TextBox time = Ui.Get<TextBox>(s.Editor, "textBox2");
				time.Text = "0.25";
				// Enter in the time box with 0.25 moves the slider to 25, and X takes the key's
				// value of 50.
				Ui.Call(s.Editor, "textBox2_KeyPress", time, new KeyPressEventArgs('\r'));
				Assert.Equal(25, Ui.Get<TrackBar>(s.Editor, "trackBar1").Value);
				Assert.Equal("50", UIFramework.GetObjectPropertyValue(Id(s.A), "X"));

				foreach(string length in new[] { "abc", "-2", "4" })
				{
					TimelineRescaleDialog dialog = new TimelineRescaleDialog(s.Editor);
					Ui.Get<TextBox>(dialog, "textBox1").Text = length;
					Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
					// "abc" and "-2" leave the keys at 0, 0.25 and 1. "4" multiplies every time by
					// 4, giving 0, 1 and 4.
					Assert.Equal(length == "4" ? new float[] { 0, 1, 4 } : new float[] { 0, 0.25f, 1 }, Times(x));
				}
				Assert.Equal(new float[] { 0, 1, 4 }, s.EngineTimes(s.A, "X"));
				Assert.Equal(4f, s.Editor.MaxTime);

				// The time box takes seconds of the rescaled timeline, also when the slider does
				// not move.
				time.Text = "2";
				// Two seconds of the four-second timeline put the slider at 50. The second Enter
				// leaves the slider where it is. X at 2, between 1 (value 50) and 4 (value 200),
				// is 50 + (1/3) × 150 = 100.
				Ui.Call(s.Editor, "textBox2_KeyPress", time, new KeyPressEventArgs('\r'));
				Ui.Call(s.Editor, "textBox2_KeyPress", time, new KeyPressEventArgs('\r'));
				Assert.Equal(50, Ui.Get<TrackBar>(s.Editor, "trackBar1").Value);
				Assert.Equal("100", UIFramework.GetObjectPropertyValue(Id(s.A), "X"));

				// Delete removes only the selected track.
				s.Editor.treeView1.SelectedNode = s.Row(s.A).Nodes[0];
				// With the track node selected, Delete removes only the X track; the timeline's
				// Event track remains.
				Ui.Call(s.Editor, "keyUp", s.Editor.treeView1, new KeyEventArgs(System.Windows.Forms.Keys.Delete));
				Assert.Null(UIFramework.GetTimelineObjectProperties(s.Id, Id(s.A)));
				Assert.Equal(new[] { "Event" }, UIFramework.GetTimelineObjectProperties(s.Id, s.Id));
			});
		}

		[Fact]
		public void ObjectsTracksAndKeysAreKeptWithTheSceneInTheirOrder()
		{
			// The file lies in TempDir, which Ui also makes the current directory.
			string file = Path.Combine(Ui.TempDir, "timeline.txt");
			Ui.Run(main =>
			{
				Scene s = new Scene(main);
				// These nine sprites are Sprite3 to Sprite11, so eleven objects are dropped,
				// starting with B and A.
				TreeNode[] more = Enumerable.Range(0, 9).Select(i => Create(main, "Sprite")).ToArray();
				s.Drop(new[] { s.B, s.A }.Concat(more).ToArray());
				string[] order = s.Editor.treeView1.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
				// Drop order is kept: a text sort would put Sprite11 at index 2, before Sprite2.
				Assert.Equal("Sprite11", order[10]);
				object x = s.AddTrack(s.A, "X");
				Ui.Call(x, "AddKey", 1f / 3f, "30", true);
				// Each row's position is stored as metadata on the object `tl_` + timeline id,
				// under `pos_` + object id. B is 0 and A is 1.
				Assert.Equal("0", UIFramework.GetObjectMetaData("tl_" + s.Id, "pos_" + Id(s.B)));
				Assert.Equal("1", UIFramework.GetObjectMetaData("tl_" + s.Id, "pos_" + Id(s.A)));
				// The Discrete type is set in the engine directly, and the check after reload
				// shows it was saved.
				UIFramework.SetTimelinePropertyInterpolationType(s.Id, Id(s.A), "X", "Discrete");
				s.Editor.Close();
				Assert.False(s.Editor.Visible);

				Assert.True(UIFramework.SaveToFile(file, false));
				Ui.Call(main, "ResetAll");
				Ui.Call(main, "LoadLevel", file);
				// Removes the editor registered for the old timeline, so Open builds a new one
				// from the loaded state.
				main.RemoveTimelineEditor((ObjectProxy)s.Timeline.Tag);
				// Expects the reloaded object tree to list the Timeline, A and B first, in that
				// order.
				s.Timeline = main.ObjectTree.Nodes[0];
				s.A = main.ObjectTree.Nodes[1];
				s.B = main.ObjectTree.Nodes[2];
				s.Open();

				Assert.Equal(order, s.Editor.treeView1.Nodes.Cast<TreeNode>().Select(n => n.Text));
				object loaded = s.Row(s.A).Nodes[0].Tag;
				Assert.Equal(new[] { 0, 1f / 3f, 1 }, Times(loaded));
				Assert.Equal("30", (string)Key(loaded, 1f / 3f).GetType().GetProperty("Value").GetValue(Key(loaded, 1f / 3f)));
				UIFramework.SetTimelineTime(s.Id, 0.5f);
				// Discrete interpolation survived the reload: at 0.5 the key at 1/3 gives 30, not
				// an interpolated value.
				Assert.Equal("30", UIFramework.GetObjectPropertyValue(Id(s.A), "X"));
			});
		}
	}
}
