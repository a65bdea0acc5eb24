/*
 * A window for editing the keyframe tracks of one timeline object. A tree lists the animated
 * objects as root rows and their properties as child rows. Each child row carries a
 * TimelinePropertyEntry whose control sits over the row and draws its keys as circles on a line.
 * Every edit made here is also sent to UIFramework with the timeline's objectId. RefreshObjects
 * loads the tree from the framework in the saved row order, and SaveMetaData writes that order
 * back. RefreshNodes recomputes MaxTime and moves the track controls into place after edits,
 * expanding, collapsing and resizing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Editor
{
	/// <summary>
	/// Summary description for TimelineEditor.
	/// </summary>
	public class TimelineEditor : System.Windows.Forms.Form
	{ 
		/// <summary>
		/// Root rows are tagged with an ObjectProxy and child rows with a TimelinePropertyEntry.
		/// The code casts Tag on that basis throughout, so any row added elsewhere must follow the
		/// same rule.
		/// </summary>
		public System.Windows.Forms.TreeView treeView1;
        /// <summary>
        /// Shows the Tag of the selected row, or the selected keys of one track together. Edits
        /// made in it reach the framework through propertyGrid1_PropertyValueChanged.
        /// </summary>
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// Used only by RefreshObjects, to turn the object ids stored in the timeline into
		/// ObjectProxy instances through GetObject.
		/// </summary>
		private MainForm mainRef;
		private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// One menu shared by tree rows and track controls. Its items are cleared and rebuilt
        /// before every show, so stale handlers never remain.
        /// </summary>
        private System.Windows.Forms.ContextMenu TimelineContextMenu;
        /// <summary>
        /// The timeline being edited. Its objectId is the first argument of every timeline call
        /// sent to UIFramework.
        /// </summary>
        public ObjectProxy Object;
        /// <summary>
        /// The row under the cursor at the last left press or right release. DeleteObject,
        /// DeleteObjectProperty and ContextMenuAddProperty act on this row rather than on their
        /// sender, so it must be set before they run. DeleteSelectedObjects sets it itself before
        /// calling them.
        /// </summary>
        private TreeNode CurrentContextNode;
        /// <summary>
        /// The time drawn at the right edge of every track and reached at the slider's maximum.
        /// RefreshNodes resets it to the latest key time, or to 1 when no key lies past zero.
        /// </summary>
        public float MaxTime = 1.0f;
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox textBox1;
		/// <summary>
		/// When checked, key drags snap to multiples of KeySnap. Track controls read it while
		/// dragging.
		/// </summary>
		public System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The grid step for snapped drags. It changes only when textBox1 holds text that parses as
        /// a number.
        /// </summary>
        public float KeySnap = 0.1f;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton toolBarButton4;

				/// <summary>
				/// InitializeComponent must run first, because the title and RefreshObjects use the
				/// controls it creates. RefreshObjects builds rows and tracks without writing keys
				/// back to the framework. RefreshNodes then places the track controls and sets
				/// MaxTime from the loaded keys.
				/// </summary>
				public TimelineEditor(MainForm main, ObjectProxy obj)
		{
			mainRef = main;
            Object = obj;
			InitializeComponent();
            this.Text = "TimelineEditor: " + UIFramework.GetObjectName(obj.objectId);
            RefreshObjects();
			RefreshNodes();

		}

        /// <summary>
        /// Clears only the tree's selection. Keys selected in the tracks stay selected.
        /// </summary>
        private void DeselectNodes()
        {
            treeView1.SelectedNode = null;
        }

        /// <summary>
        /// Clears the tree selection and the key selection of every track except Exclude, and null
        /// clears them all. A Control-click passes its own track, so only that track keeps its
        /// selection while a key is toggled.
        /// </summary>
        private void ClearAllSelections(TimelinePropertyEntry Exclude)
        {
            treeView1.SelectedNode = null;
            
            foreach (TreeNode classnode in treeView1.Nodes)
                foreach (TreeNode prop in classnode.Nodes)
                {
                    TimelinePropertyEntry entry = (TimelinePropertyEntry)prop.Tag;
                    if (entry != Exclude)
                        entry.ClearSelection();
                }
        }

        /// <summary>
        /// Scale is computed once before the loop. Each track's RescaleKeys calls RefreshNodes,
        /// which already changes MaxTime after the first track.
        /// </summary>
        public void RescaleTime(float time)
        {
            // Scale is the factor from the current timeline length to the requested one. Example:
            // MaxTime 2 and a new time of 5 multiply every key time by 2.5.
            float Scale = time / MaxTime;
            foreach(TreeNode classnode in treeView1.Nodes)
                foreach (TreeNode prop in classnode.Nodes)
                {
                    TimelinePropertyEntry entry = (TimelinePropertyEntry)prop.Tag;
                    entry.RescaleKeys(Scale);
                }
        }

        /// <summary>
        /// Runs on release of Delete. A selected object row is removed with all its tracks, and a
        /// selected property row loses its track. Every other track deletes its own selected keys.
        /// An object row that is removed is not searched for child rows.
        /// </summary>
        private void DeleteSelectedObjects()
        {            
            // The selection is read once: under Mono, removing the selected node selects the next.
            // The rows are walked in copies, so a removed row does not skip the one after it.
            TreeNode selected = treeView1.SelectedNode;
            foreach (TreeNode classnode in new ArrayList(treeView1.Nodes))
            {
                if (classnode == selected)
                {
                    CurrentContextNode = classnode;
                    DeleteObject(null, null);
                    continue;
                }
                
                foreach (TreeNode prop in new ArrayList(classnode.Nodes))
                {
                    TimelinePropertyEntry entry = (TimelinePropertyEntry)prop.Tag;

                    if (prop == selected)
                    {
                        CurrentContextNode = prop;
                        DeleteObjectProperty(null, null);
                    }
                    else
                        entry.DeleteSelectedKeys(null, null);
                }
            }

        }

        private string GetObjectId()
        {
            return Object.objectId;
        }

        /// <summary>
        /// Rebuilds the tree from the framework and passes false for creation, so no object,
        /// property or key is registered again. AddObject still calls SaveMetaData for each row,
        /// which renumbers the loaded objects 0, 1, 2 in their sorted order.
        /// </summary>
        private void RefreshObjects()
        {
            propertyGrid1.SelectedObject = null;
            treeView1.Nodes.Clear();

            string[] OrderedObjects = UIFramework.GetTimelineObjects(Object.objectId);
            if (OrderedObjects == null)
                return;

            string[] OrderPositions = new string[OrderedObjects.Length];

            // Reads the position entry that SaveMetaData writes, under "tl_" plus the timeline id
            // and "pos_" plus the object id. Each position is padded to ten characters so it can
            // serve as a sort key.
            for (int i = 0; i < OrderedObjects.Length; i++)
                OrderPositions[i] = UIFramework.GetObjectMetaData("tl_" + Object.objectId, "pos_" + OrderedObjects[i]).PadLeft(10, '0');

            // Sorts the object ids by their saved positions, which SaveMetaData writes as decimal
            // indices. Padded with zeros, they sort as numbers: "2" before "10".
            Array.Sort(OrderPositions, OrderedObjects);

            // AddObject returns null for a null proxy, an empty id or an object already listed.
            // Such an entry is skipped together with all its properties.
            foreach(string oid in OrderedObjects)
            {
                TreeNode objnode = AddObject(mainRef.GetObject(oid), false);
                if (objnode == null)
                    continue;

                string[] proplist = UIFramework.GetTimelineObjectProperties(Object.objectId, oid);
                
                if (proplist == null)
                    continue;

                foreach(string prop in proplist)
                {
                    if (prop.Length < 1)
                        continue;
                    
                    TimelinePropertyEntry track = AddObjectProperty(objnode, prop, false);
                    if (track == null)
                        continue;

                    string[] Values = UIFramework.GetTimelinePropertyKeyValues(Object.objectId, oid, prop);
                    string[] Times = UIFramework.GetTimelinePropertyKeyTimes(Object.objectId, oid, prop);
                    
                    // Keys are read only when the two lists pair up one to one. Otherwise the
                    // track stays empty, because passing false to AddObjectProperty seeds no
                    // default keys.
                    if (Values == null || Times == null || Values.Length != Times.Length)
                        continue;


                    for (int i = 0; i < Values.Length; i++)
                    {
                        if (Times[i].Length < 1)
                            continue;
                        if (Values[i].Length < 1)
                            continue;
                        // The time is parsed as a double and narrowed to float, the key type the
                        // track's SortedList uses for every lookup. AddKey gets false, so nothing
                        // is sent back.
                        float t = (float)double.Parse(Times[i]);
                        track.AddKey(t, Values[i], false);
                    }
                }
            }            

        }

        /// <summary>
        /// Writes each root row's index, in the tree's current order, as a plain decimal string.
        /// Rows removed or reordered get new numbers on the next call. It runs after adding or
        /// removing objects, on closing and on dispose.
        /// </summary>
        private void SaveMetaData()
        {
            int i = 0;
            foreach (TreeNode objnode in treeView1.Nodes)
            {
                ObjectProxy obj = (ObjectProxy) objnode.Tag;
                UIFramework.SetObjectMetaData("tl_" + Object.objectId, "pos_" + obj.objectId, "" + (i++));   
            }
            
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The row order is saved before the components are released, while the tree still
			// holds its rows.
			if( disposing )
			{
                SaveMetaData();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Starts MaxTime at zero so the timeline can shrink after keys are removed. Each track
        /// control is hidden when its row is not visible, meaning a collapsed parent or a row
        /// scrolled away. Otherwise the control is moved to the row's top, and it is repainted so
        /// its keys follow the new MaxTime.
        /// </summary>
        public void RefreshNodes()
        {
            MaxTime = 0;
            for (int i = 0; i < treeView1.Nodes.Count; i++)
            {
                TreeNode root = treeView1.Nodes[i];

                for (int k = 0; k < root.Nodes.Count; k++)
                {
                    TreeNode node = root.Nodes[k];
                    TimelinePropertyEntry entry = (TimelinePropertyEntry)node.Tag;

                    if (entry == null)
                        continue;
                    float max = entry.GetMaxTime();
                    if (max > MaxTime)
                        MaxTime = max;
                    entry.control.Visible = node.IsVisible;
                    entry.control.Top = node.Bounds.Top;                    
                    entry.control.Invalidate();
                }
            }
            // With no key after time zero the timeline keeps the length of one second that it
            // starts with, so times and track positions never divide by zero.
            if (MaxTime == 0)
                MaxTime = 1.0f;
        }


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TimelineEditor));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.TimelineContextMenu = new System.Windows.Forms.ContextMenu();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.AllowDrop = true;
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView1.ImageIndex = -1;
            this.treeView1.Location = new System.Drawing.Point(0, 32);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = -1;
            this.treeView1.Size = new System.Drawing.Size(688, 152);
            this.treeView1.TabIndex = 0;
            this.treeView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.keyDown);
            this.treeView1.Resize += new System.EventHandler(this.treeView1_Resize);
            this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TreeViewMouseDown);
            this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterExpand);
            this.treeView1.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCollapse);
            this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TreeViewMouseUp);
            this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragOver);
            this.treeView1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.keyUp);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.SizeChanged += new System.EventHandler(this.treeView1_SizeChanged);
            this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.CommandsVisibleIfAvailable = true;
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Right;
            this.propertyGrid1.LargeButtons = false;
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid1.Location = new System.Drawing.Point(688, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(192, 246);
            this.propertyGrid1.TabIndex = 1;
            this.propertyGrid1.Text = "propertyGrid1";
            this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
            this.propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(685, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 246);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.treeView1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(685, 246);
            this.panel1.TabIndex = 3;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.groupBox1);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.textBox2);
            this.panel3.Controls.Add(this.trackBar1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 182);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(685, 64);
            this.panel3.TabIndex = 4;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(132, 56);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Snap";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Value";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(76, 32);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(48, 20);
            this.textBox1.TabIndex = 4;
            this.textBox1.Text = ".1";
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(76, 12);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(48, 20);
            this.checkBox1.TabIndex = 6;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 16);
            this.label3.TabIndex = 7;
            this.label3.Text = "Enabled";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(332, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 20);
            this.label1.TabIndex = 8;
            this.label1.Text = "Current Time";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBox2
            // 
            this.textBox2.AcceptsReturn = true;
            this.textBox2.Location = new System.Drawing.Point(412, 36);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(60, 20);
            this.textBox2.TabIndex = 7;
            this.textBox2.Text = "0";
            this.textBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox2_KeyPress);
            // 
            // trackBar1
            // 
            this.trackBar1.BackColor = System.Drawing.SystemColors.Control;
            this.trackBar1.Location = new System.Drawing.Point(140, 4);
            this.trackBar1.Maximum = 100;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(548, 42);
            this.trackBar1.TabIndex = 3;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.toolBar1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(685, 32);
            this.panel2.TabIndex = 2;
            // 
            // toolBar1
            // 
            this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			System.Windows.Forms.ToolBarButton[] toolBarButtons = new System.Windows.Forms.ToolBarButton[] {
																											 this.toolBarButton1,
																											 this.toolBarButton2,
																											 this.toolBarButton3,
                                                                                                             this.toolBarButton4};
			this.toolBar1.Buttons.AddRange(toolBarButtons);
            this.toolBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(685, 28);
            this.toolBar1.TabIndex = 1;
            this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolbarButtonClicked);
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.ImageIndex = 0;
            this.toolBarButton1.Text = "Start";
            this.toolBarButton1.ToolTipText = "Rescale all KeyFrame times";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.ImageIndex = 1;
            this.toolBarButton2.Text = "Stop";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.ImageIndex = 3;
            this.toolBarButton3.Text = "Rescale";
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.Text = "AddEventTrack";
            // 
            // TimelineEditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(880, 246);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.propertyGrid1);
            this.Name = "TimelineEditor";
            this.Text = "TimelineEditor";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.onClosing);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Dispatches on the button's Text, so each case label must match a Text set in
		/// InitializeComponent.
		/// </summary>
		private void ToolbarButtonClicked(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			switch (e.Button.Text)
			{
			case "Start":
                UIFramework.StartTimeline(Object.objectId);
				break;
			case "Stop":
                UIFramework.StopTimeline(Object.objectId);
				break;
			case "Rescale":
            {
                // The dialog receives this editor and is shown modally with the editor as owner.
                TimelineRescaleDialog dlg = new TimelineRescaleDialog(this);
                dlg.ShowDialog(this);
            }
                break;
            case "AddEventTrack":
                // The event track belongs to this timeline's own object, and adding that object is
                // refused when it is already listed. In that case node is null, AddObjectProperty
                // also returns null, and the click changes nothing.
                TreeNode node = AddObject(Object, true);
                TimelinePropertyEntry track = AddObjectProperty(node, "Event", true);
                if (track == null)
                    break;
                // The new event track starts with two registered keys, at times 0 and 1, named
                // after the timeline's start and end.
                track.AddKey(0, "TimelineStarted", true);
                track.AddKey(1, "TimelineEnded", true);

                RefreshNodes();
                break;

			}

		}

		/// <summary>
		/// The dropped data is an ArrayList of tree nodes from another view, each tagged with an
		/// ObjectProxy. Each node is added and registered with the framework, and AddObject quietly
		/// skips duplicates.
		/// </summary>
		private void treeView1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{

            if (e.Effect == DragDropEffects.None)
                return;

            // Get the data in the e.Data property
            ArrayList childNodes = (ArrayList)e.Data.GetData(typeof(System.Collections.ArrayList));

            if (childNodes == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            
            foreach (TreeNode childnode in childNodes)
            {
                ObjectProxy childObj = (ObjectProxy)childnode.Tag;
                AddObject(childObj, true);       

            }

            RefreshNodes();
		}

        /// <summary>
        /// Returns the new root row, or null when the proxy is null, its id is empty or the object
        /// is already listed. Pass false for CreateInFramework when the object already exists in
        /// the timeline, as RefreshObjects does. The row order is saved after every add.
        /// </summary>
        private TreeNode AddObject(ObjectProxy childObj, bool CreateInFramework)
        {
            if (childObj == null)
                return null;
            if (childObj.objectId == "")
                return null;

            // don't add the object if it is already there.
            for (int i = 0; i < treeView1.Nodes.Count; i++)
            {
                ObjectProxy parent = (ObjectProxy)treeView1.Nodes[i].Tag;
                if (parent.objectId == childObj.objectId)
                    return null;
            }

            TreeNode parentNode = treeView1.Nodes.Add(UIFramework.GetObjectName(childObj.objectId));
            parentNode.Tag = childObj;
            if (CreateInFramework)
                UIFramework.AddTimelineObject(GetObjectId(), childObj.objectId);

            SaveMetaData();

            return parentNode;

        }

		/// <summary>
		/// A drop is allowed only for an ArrayList of nodes, each with a non-empty ObjectProxy and
		/// a text different from this form's Name. One bad node refuses the whole drag.
		/// </summary>
		private void treeView1_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = e.AllowedEffect;

            ArrayList childNodes = (ArrayList)e.Data.GetData(typeof(System.Collections.ArrayList));

            if (childNodes == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            foreach (TreeNode childnode in childNodes)
            {
                if (childnode.Text == Name)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                ObjectProxy childObj = (ObjectProxy)childnode.Tag;
                if (childObj == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                if (childObj.objectId == "")
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

		}

		/// <summary>
		/// Builds the same menu as TreeViewMouseUp for the row under the cursor: object rows get
		/// Add Property and Remove Object, and property rows get Remove Property.
		/// </summary>
		private void TimelineContextMenu_Popup(object sender, System.EventArgs e)
		{
			ContextMenu cm = (ContextMenu) sender;
            cm.MenuItems.Clear();
            TreeView tv = (TreeView)cm.SourceControl;
            CurrentContextNode = tv.GetNodeAt(tv.PointToClient(System.Windows.Forms.Cursor.Position));
            if (CurrentContextNode != null)
            {
                if (CurrentContextNode.Parent == null)
                {
                    ObjectProxy obj = (ObjectProxy)CurrentContextNode.Tag;

                    MenuItem amenu = cm.MenuItems.Add("Add Property");
                    string[] props = UIFramework.GetClassPropertyNames(obj.classProxy.GetName());
                    if (props != null)
                        for (int i = 0; i < props.Length;i++)
                        {
                            string prop = props[i];
                            if (prop.Length > 0)                            
                                amenu.MenuItems.Add(prop, new EventHandler(ContextMenuAddProperty));                            
                        }
                    cm.MenuItems.Add("Remove Object", new EventHandler(DeleteObject));

                }
                else
                {
                    cm.MenuItems.Add("Remove Property", new EventHandler(DeleteObjectProperty));
                }
            }
		}

        /// <summary>
        /// Unregisters the object from the timeline, then removes and disposes the control of each
        /// of its tracks before removing the row. With no context row, it only saves the order and
        /// refreshes.
        /// </summary>
        public void DeleteObject(object sender, System.EventArgs e)
        {
            if (CurrentContextNode != null)
            {
                UIFramework.RemoveTimelineObject(GetObjectId(), ((ObjectProxy)CurrentContextNode.Tag).objectId);
                foreach(TreeNode child in CurrentContextNode.Nodes)
                {
                    TimelinePropertyEntry track = (TimelinePropertyEntry)child.Tag;
                    treeView1.Controls.Remove(track.control);
                    track.control.Dispose();
                }
                CurrentContextNode.Remove();
            }
            SaveMetaData();
            RefreshNodes();
        }

        /// <summary>
        /// The property name sent to the framework is the row's Text, which AddObjectProperty set
        /// to the property name. The context row is cleared afterwards, so a second call removes
        /// nothing.
        /// </summary>
        public void DeleteObjectProperty(object sender, System.EventArgs e)
        {
            if (CurrentContextNode != null)
            {
                TimelinePropertyEntry track = (TimelinePropertyEntry) CurrentContextNode.Tag;
                UIFramework.RemoveTimelineObjectProperty(GetObjectId(), track.obj.objectId, CurrentContextNode.Text);
                treeView1.Controls.Remove(track.control);
                track.control.Dispose();
      
                CurrentContextNode.Remove();
            }
            CurrentContextNode = null;   
            RefreshNodes();
        }

        /// <summary>
        /// The menu item's Text is a class property name, because both menu builders name the items
        /// that way.
        /// </summary>
        private void ContextMenuAddProperty(object sender, System.EventArgs e)
        {
            string name = ((MenuItem)sender).Text;
            AddObjectProperty(CurrentContextNode, name, true);
            RefreshNodes();
        }
        /// <summary>
        /// Returns null when there is no object row. The track control is added inside treeView1,
        /// and RefreshNodes positions it. When CreateInFramework is true, the property is
        /// registered and seeded with keys at 0 and 1, both holding the object's current value.
        /// </summary>
        private TimelinePropertyEntry AddObjectProperty(TreeNode objectNode, string propName, bool CreateInFramework)
        {
            if (objectNode == null)
                return null;

            TreeNode trackNode = objectNode.Nodes.Add(propName);
            objectNode.Expand();

            ObjectProxy obj = (ObjectProxy)objectNode.Tag;
            
            TimelinePropertyEntry entry = new TimelinePropertyEntry(this, trackNode, obj, propName);
            trackNode.Tag = entry;
            treeView1.Controls.Add(entry.control);
            if (CreateInFramework)
            {
                UIFramework.AddTimelineObjectProperty(GetObjectId(), entry.obj.objectId, propName);
                entry.AddKey(0, obj.GetProperty(propName), true);
                entry.AddKey(1, obj.GetProperty(propName), true);
            }
            return entry;

        }

		/// <summary>
		/// Selecting an object row shows its ObjectProxy. Selecting a property row shows its track,
		/// whose one public property is InterpolationType.
		/// </summary>
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
            propertyGrid1.SelectedObject = treeView1.SelectedNode.Tag;
		}

		private void treeView1_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{

			RefreshNodes();

		}

		private void treeView1_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			RefreshNodes();

		}


		private void treeView1_Resize(object sender, System.EventArgs e)
		{
			RefreshNodes();
		}

		/// <summary>
		/// Snapping and editing of the snap step are switched on and off together.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			textBox1.ReadOnly = !checkBox1.Checked;
		}

		/// <summary>
		/// Text that does not parse is ignored, as when a lone "." has been typed, so KeySnap keeps
		/// its last valid value.
		/// </summary>
		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				KeySnap = (float)double.Parse(textBox1.Text);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Maps the slider position to a fraction of MaxTime. Example: Minimum 0, Maximum 100,
		/// position 25 and MaxTime 2 give a fraction of 0.25. Time 0.5 is then sent to the
		/// framework and shown in textBox2.
		/// </summary>
		private void trackBar1_ValueChanged(object sender, System.EventArgs e)
		{
            float Value = ((float)(trackBar1.Value - trackBar1.Minimum) / (float)(trackBar1.Maximum));
            UIFramework.SetTimelineTime(Object.objectId, Value * MaxTime);
            textBox2.Text = "" + Value * MaxTime;
		}

		private void treeView1_SizeChanged(object sender, System.EventArgs e)
		{
			RefreshNodes();
		}

        /// <summary>
        /// The branch is chosen by the type name of the grid's object: a key's Time, a key's Value,
        /// or a track's interpolation type.
        /// </summary>
        private void propertyGrid1_PropertyValueChanged(object s,
        System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            object o = propertyGrid1.SelectedObject;
            if (o.GetType().Name.IndexOf("KeyFrame") >= 0)
            {
                if (e.ChangedItem.Label == "Time")
                {
                    KeyFrame keyframe = (KeyFrame)o;


                    float newVal = (float)e.ChangedItem.Value;
                    if (e.OldValue != null)
                    {
                        
                        // Mono's PropertyGrid passes the new value as e.OldValue, so the old time is
                        // the one the track still files the key under.
                        float oldVal = keyframe.Property.GetFiledTime(keyframe);
                        // When another key already holds the new time, SetKeyTime puts the key
                        // back at its old time and the framework is not told.
                        if (keyframe.Property.SetKeyTime(keyframe, oldVal, newVal))
                        {
                            keyframe.Property.control.Invalidate();
                            // Assigning the key again makes the grid redraw it with the time it is
                            // now filed under.
                            propertyGrid1.SelectedObject = keyframe;

                            UIFramework.SetTimelineKeyTime(Object.objectId, keyframe.Property.obj.objectId, keyframe.Property.property, oldVal, newVal);
                        }
                        RefreshNodes();
                        
                    }
                }
                else if (e.ChangedItem.Label == "Value")
                {
                    KeyFrame keyframe = (KeyFrame)o;
                    // The key is identified in the framework by its current time, so only the
                    // value changes.
                    UIFramework.SetTimelineKeyValue(Object.objectId, keyframe.Property.obj.objectId, keyframe.Property.property, keyframe.Time, keyframe.Value);

                }                

            }
            else if (o.GetType().Name.IndexOf("TimelinePropertyEntry") >= 0)
            {
                TimelinePropertyEntry track = (TimelinePropertyEntry)o;
                // InterpolationType is the only property the grid can change on a track, so the
                // changed value is cast to the enum. Its name, such as "Spline", is sent as text.
                TimelinePropertyEntry.EInterpolationType type = (TimelinePropertyEntry.EInterpolationType)e.ChangedItem.Value;
                UIFramework.SetTimelinePropertyInterpolationType(Object.objectId, track.obj.objectId, track.property, type.ToString());
            }   

        }

        /// <summary>
        /// On Enter, sends the typed time and moves the slider to the same fraction of MaxTime.
        /// Example: MaxTime 2 and a typed 0.5 give slider position 25. Text that does not parse,
        /// and positions the TrackBar rejects, end in the catch, which rewrites the box from the
        /// slider.
        /// </summary>
        private void textBox2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            try
            {
            if (e.KeyChar != (char)Keys.Enter)
                    return;
                // The typed time goes to the framework in seconds, as the slider handler sends it.
                // The slider position is worked out from its fraction of MaxTime.
                float Value = (float)double.Parse(textBox2.Text) / MaxTime;
                UIFramework.SetTimelineTime(Object.objectId, Value * MaxTime);

                trackBar1.Value = (int)(Value * (trackBar1.Maximum - trackBar1.Minimum) + trackBar1.Minimum);

            }
            catch (Exception)
            {
                float Value = ((float)(trackBar1.Value - trackBar1.Minimum) / (float)(trackBar1.Maximum));

                textBox2.Text = "" + Value * MaxTime;
            }
        }

        /// <summary>
        /// Cancelling the close and hiding keeps this instance and its tracks alive so the window
        /// can be shown again. The row order is saved first.
        /// </summary>
        private void onClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SaveMetaData();
            e.Cancel = true;               
            Hide();
        }


        private void keyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                case Keys.Delete:
                    break;
            }
        }
        /// <summary>
        /// Releasing Delete here, or in any track control, runs DeleteSelectedObjects.
        /// </summary>
        private void keyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                case Keys.Delete:
                    DeleteSelectedObjects();
                    break;                    
            }
        }
        /// <summary>
        /// A left press on a row clears every track's key selection and makes that row the context
        /// row.
        /// </summary>
        private void TreeViewMouseDown(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
               
                case MouseButtons.Left:
                    CurrentContextNode = treeView1.GetNodeAt(treeView1.PointToClient(System.Windows.Forms.Cursor.Position));
                    if(CurrentContextNode != null)
                    {
                        ClearAllSelections(null);
                        // ClearAllSelections also empties the tree's selection, which under Mono is
                        // what the click would then select; the clicked node is selected again.
                        treeView1.SelectedNode = CurrentContextNode;
                    }
                    break;
            }
        }
        /// <summary>
        /// A right release on a row builds the shared menu. An object row gets an Add Property
        /// submenu listing its class's property names, plus Remove Object. A property row gets
        /// Remove Property. The menu opens at the click point.
        /// </summary>
        private void TreeViewMouseUp(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                
                case MouseButtons.Right:
                    
                    CurrentContextNode = treeView1.GetNodeAt(treeView1.PointToClient(System.Windows.Forms.Cursor.Position));
                    if (CurrentContextNode != null)
                    {
                        TimelineContextMenu.MenuItems.Clear();
                        if (CurrentContextNode.Parent == null)
                        {
                            ObjectProxy obj = (ObjectProxy)CurrentContextNode.Tag;

                            MenuItem amenu = TimelineContextMenu.MenuItems.Add("Add Property");
                            string[] props = UIFramework.GetClassPropertyNames(obj.classProxy.GetName());
                            if (props != null)
                                for (int i = 0; i < props.Length; i++)
                                {
                                    string prop = props[i];
                                    if (prop.Length > 0)
                                        amenu.MenuItems.Add(prop, new EventHandler(ContextMenuAddProperty));
                                }
                            TimelineContextMenu.MenuItems.Add("Remove Object", new EventHandler(DeleteObject));

                        }
                        else
                        {
                            TimelineContextMenu.MenuItems.Add("Remove Property", new EventHandler(DeleteObjectProperty));
                        }
                        TimelineContextMenu.Show(treeView1, new System.Drawing.Point(e.X, e.Y));
                    }
                    break;
                
            }
        }

        /// <summary>
        /// One key of a track. Property is the owning track, and Selected decides the circle's
        /// colour. Time must be changed through SetKeyTime, so that the time the track files the
        /// key under stays equal to Time.
        /// </summary>
        class KeyFrame
        {
            public TimelinePropertyEntry Property;
            private float keyTime;
            private string keyValue;
            public bool Selected = false;
            public KeyFrame(TimelinePropertyEntry E, float T, string V)
            {
                Time = T;
                Value = V;
                Property = E;
            }
            [System.ComponentModel.Category("Keyframe Properties"), System.ComponentModel.Description("Set the time of this key frame.")]
            public float Time
            {
                set { keyTime = value; }
                get { return keyTime; }
            }

            
            [System.ComponentModel.Category("Keyframe Properties"), System.ComponentModel.Description("Set the value of this key frame.")]
            public string Value
            {
                set { keyValue = value; }
                get { return keyValue; }
            }
        }


        /// <summary>
        /// One animated property of one object. keys maps float times to KeyFrame instances, so a
        /// track holds at most one key per time. The control draws the keys, and its mouse handlers
        /// select, add and drag them.
        /// </summary>
        class TimelinePropertyEntry
        {
            public enum EInterpolationType
            {
                Linear,
                Spline,
                Discrete
            }
            /// <summary>
            /// Each entry's key equals its KeyFrame.Time. The only exception is a Time the grid has
            /// just changed, which GetFiledTime recovers.
            /// </summary>
            SortedList keys = new SortedList();
            private TimelineEditor editor;
            public ObjectProxy obj;
            TreeNode node;
            public string property;
            public Control control;
            Pen blackPen = new Pen(Color.Black, 1);
            /// <summary>
            /// The position of the last press. It decides whether a right release counts as a
            /// click, within 5 pixels, and supplies the time for keys added from the menu.
            /// </summary>
            int mouseDownX;
            int mouseDownY;
            int keyDiameter = 12;
            int keyRadius = 6;
            bool LeftButtonDown = false;
            bool RightButtonDown = false;
            bool DraggingSelection = false;
            /// <summary>
            /// The x of the last applied drag step. It gives the drag direction used when a snapped
            /// time collides with another key.
            /// </summary>
            int last_x;
            ArrayList SelectedKeys = new ArrayList();
            /// <summary>
            /// The times of the selected keys when the drag began, in SelectedKeys order. Each step
            /// adds the whole distance since the press to these times, so rounding does not build
            /// up.
            /// </summary>
            float[] DragOffsets;
            EInterpolationType InterpType = EInterpolationType.Linear;

            /// <summary>
            /// The control starts at x 150 and ends 10 pixels short of the tree's right edge. It
            /// takes the row's top and height. With a top-right anchor it follows the right edge on
            /// resize but keeps its width.
            /// </summary>
            public TimelinePropertyEntry(TimelineEditor Editor, TreeNode Node, ObjectProxy Obj, string Property)
            {
                obj = Obj;
                node = Node;
                property = Property;
                editor = Editor;


                control = new Control();
                control.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                control.Invalidate();
                control.Left = 150;
                control.Top = node.Bounds.Top;
                control.Width = editor.treeView1.Width - 160;
                control.Height = Node.Bounds.Height;
                control.Paint += new PaintEventHandler(this.OnPaint);
                control.MouseDown += new MouseEventHandler(control_MouseDown);
                control.MouseUp += new MouseEventHandler(control_MouseUp);
                control.MouseMove += new MouseEventHandler(control_MouseMove);
                // Under Mono a click gives the track control the focus, so the tree's Delete key
                // handling is wired to it too.
                control.KeyUp += new KeyEventHandler(editor.keyUp);

            }


            /// <summary>
            /// The keys are copied out first, because SetKeyTime changes the SortedList while the
            /// loop runs. The framework is told only about keys that actually moved. A key whose
            /// new time is taken keeps its old time.
            /// </summary>
            public void RescaleKeys(float Scale)
            {
                KeyFrame[] oldKeys = new KeyFrame[keys.Count];
                int i = 0;
                foreach(KeyFrame key in keys.Values)
                    oldKeys[i++] = key;
                
                for(i = 0; i < oldKeys.Length; i++)
                {
                    // Keys are moved from the last when scaling up and from the first otherwise,
                    // so no key lands on a time still held by a key that has not moved yet.
                    KeyFrame key = oldKeys[Scale > 1 ? oldKeys.Length - 1 - i : i];
                    float oldTime = key.Time;
                    if (SetKeyTime(key, oldTime, oldTime * Scale))
                        UIFramework.SetTimelineKeyTime(editor.Object.objectId, obj.objectId, property, oldTime, key.Time);
                }
                editor.ClearAllSelections(null);
                editor.RefreshNodes();
            }

            /// <summary>
            /// Returns 0 for an empty track, so RefreshNodes falls back to its default length.
            /// </summary>
            public float GetMaxTime()
            {
                float latest = 0;

                foreach (KeyFrame key in keys.Values)
                {
                    if (key.Time > latest)
                        latest = key.Time;
                }
                return latest;
            }

            /// <summary>
            /// Finds the key by reference and returns the time it is filed under, which can differ
            /// from key.Time right after a grid edit.
            /// </summary>
            public float GetFiledTime(KeyFrame key)
            {
                return (float)keys.GetKey(keys.IndexOfValue(key));
            }

            /// <summary>
            /// Refuses when NewTime is already a key, and this includes NewTime equal to OldTime;
            /// key.Time is then reset. Example: with keys at 0 and 1, moving 0 to 1 returns false
            /// and leaves the key at 0.
            /// </summary>
            public bool SetKeyTime(KeyFrame key, float OldTime, float NewTime)
            {
                if (keys.ContainsKey(NewTime))
                {
                    key.Time = OldTime;
                    return false;
                }
                keys.Remove(OldTime);
                key.Time = NewTime;
                keys.Add(key.Time, key);
                return true;
            }

            /// <summary>
            /// The indexer replaces any key already at that time, so adding at a taken time
            /// overwrites it. Nothing is refused.
            /// </summary>
            public void AddKey(float Time, string Value, bool CreateInFramework)
            {
                keys[Time] = new KeyFrame(this, Time, Value);
                if(CreateInFramework)
                    UIFramework.AddTimelinePropertyKey(editor.GetObjectId(), obj.objectId, property, Time, Value);
                control.Invalidate();
            }

            public int timeToX(float t)
            {
                // Maps a time onto the track width, with MaxTime at the right edge. Example: with
                // MaxTime 2 and width 400, time 0.5 gives x 100.
                return (int)((t / editor.MaxTime) * control.Width);
            }

            /// <summary>
            /// Inverse of timeToX. Example: width 400 and MaxTime 2 map x 100 to time 0.5.
            /// </summary>
            public float xToTime(int x)
            {
                return (float)x / ((float)control.Width) * editor.MaxTime;
            }

            public KeyFrame getKeyAt(int X, int Y)
            {
                int center_y = control.Height / 2;

                // A hit only counts within keyRadius pixels of the track's centre line, both up and
                // down and across, which matches the radius of the drawn key circles.
                if (Math.Abs(Y - center_y) > this.keyRadius)
                    return null;


                // Searches in time order, so where circles overlap the earliest key is hit.
                foreach (KeyFrame key in keys.GetValueList())
                {
                    if (Math.Abs(timeToX(key.Time) - X) <= keyRadius)
                        return key;
                }
                return null;
            }


            void OnPaint(object sender, PaintEventArgs e)
            {
                int center_y = control.Height / 2;
                e.Graphics.Clear(Color.White);
                // The line runs from the leftmost key to the rightmost. With no keys it is drawn
                // from 10000 to -1000.
                int left_x=10000;
                int right_x=-1000;
                foreach (KeyFrame key in keys.GetValueList())
                {                    
                    int x = timeToX(key.Time);
                    if (x < left_x) left_x = x;
                    if (x > right_x) right_x = x;

                }

                e.Graphics.DrawLine(blackPen, left_x, center_y, right_x, center_y);

                foreach (KeyFrame key in keys.GetValueList())
                {
                    int x = timeToX(key.Time);
                    if (key.Selected)
                    {
                        // Each circle is drawn in a 12 by 12 pixel box centred on the key's x and
                        // the track's centre line.
                        e.Graphics.FillEllipse(Brushes.Green, x - keyRadius, center_y - keyRadius, keyDiameter, keyDiameter);
                        e.Graphics.DrawEllipse(blackPen, x - keyRadius, center_y - keyRadius, keyDiameter, keyDiameter);                    
                    }
                    else
                    {
                        e.Graphics.FillEllipse(Brushes.Red, x - keyRadius, center_y - keyRadius, keyDiameter, keyDiameter);
                        e.Graphics.DrawEllipse(blackPen, x - keyRadius, center_y - keyRadius, keyDiameter, keyDiameter);

                    }
                }
            }
            #region Context Menu Events

            [System.ComponentModel.Category("Property"), System.ComponentModel.Description("Set the interpolation type of this property.")]
            public EInterpolationType InterpolationType
            {
                set 
                {
                    InterpType = value;
                }
                get
                {
                    return InterpType;
                }
            }

            /// <summary>
            /// Adds a key at the time of the press, holding the object's current value of this
            /// property, and registers it.
            /// </summary>
            private void AddCVKey(object sender, System.EventArgs e)
            {
                AddKey(xToTime(mouseDownX), obj.GetProperty(property), true);
            }

            private void AddInterpKey(object sender, System.EventArgs e)
            {
                AddKey(xToTime(mouseDownX), obj.GetProperty(property), true);
            }
            private void AddCVKeyAllProps(object sender, System.EventArgs e)
            {
            }

            private void AddInterpKeyAllProps(object sender, System.EventArgs e)
            {
            }

            private void AddCVKeyAllObjs(object sender, System.EventArgs e)
            {
            }

            private void AddInterpKeyAllObjs(object sender, System.EventArgs e)
            {
            }

            /// <summary>
            /// Copies the object's current property value into each selected key, both here and in
            /// the framework.
            /// </summary>
            private void SetValFromObjectSelectedKey(object sender, System.EventArgs e)
            {
                foreach (KeyFrame key in SelectedKeys)
                {
                    key.Value = obj.GetProperty(property);
                    UIFramework.SetTimelineKeyValue(editor.Object.objectId, obj.objectId, property, key.Time, key.Value);

                }

            }
            /// <summary>
            /// Applies each selected key's value to the object, both locally and in the framework.
            /// With several keys selected, the last one in selection order wins.
            /// </summary>
            private void SetObjectFromValSelectedKey(object sender, System.EventArgs e)
            {
                foreach (KeyFrame key in SelectedKeys)
                {
                    obj.SetProperty(property, key.Value);
                    UIFramework.SetObjectPropertyValue(obj.objectId, property, key.Value);
                }
            }

            /// <summary>
            /// Each key is removed from the framework and from the SortedList under its time, and
            /// the selection is emptied afterwards.
            /// </summary>
            public void DeleteSelectedKeys(object sender, System.EventArgs e)
            {
                foreach (KeyFrame key in SelectedKeys)
                {
                    UIFramework.RemoveTimelinePropertyKey(editor.Object.objectId, obj.objectId, property, key.Time);
                    keys.Remove(key.Time);
                }
                
                ClearSelection();

            }
            #endregion

            #region Selection
            /// <summary>
            /// The grid shows all selected keys at once, so one edit there is made on every one of
            /// them.
            /// </summary>
            private void RefreshSelection()
            {
                editor.propertyGrid1.SelectedObject = null;
                if (SelectedKeys.Count > 0)
                {
                    object[] list = new object[SelectedKeys.Count];
                    SelectedKeys.CopyTo(list);
                    editor.propertyGrid1.SelectedObjects = list;
                }
                control.Invalidate();
            }
            public void ClearSelection()
            {

                foreach (KeyFrame key in SelectedKeys)
                    key.Selected = false;
                editor.propertyGrid1.SelectedObject = null;
                SelectedKeys.Clear();
                control.Invalidate();
            }

            #endregion
            #region Mouse Events

            /// <summary>
            /// A left press without Control clears every selection, then selects the key under the
            /// cursor. With Control, only other tracks are cleared and the key's selection is
            /// toggled. A right press only records state for MouseUp and MouseMove.
            /// </summary>
            private void control_MouseDown(object sender, MouseEventArgs e)
            {
                mouseDownX = e.X;
                mouseDownY = e.Y;

                KeyFrame key = getKeyAt(e.X, e.Y);

                switch (e.Button)
                {
                    case MouseButtons.Left:
                        LeftButtonDown = true;
                        bool ControlDown = (Control.ModifierKeys & Keys.Control) == Keys.Control;

                        editor.ClearAllSelections(ControlDown == true ? this : null);

                        if (ControlDown)
                        {

                            if (key != null)
                            {
                                if (SelectedKeys.Contains(key))
                                {
                                    SelectedKeys.Remove(key);
                                    key.Selected = false;
                                }
                                else
                                {

                                    SelectedKeys.Add(key);
                                    key.Selected = true;
                                }
                                RefreshSelection();
                            }
                        }
                        else
                        {

                            if (key != null && !SelectedKeys.Contains(key))
                            {
                                SelectedKeys.Add(key);
                                key.Selected = true;
                            }
                            RefreshSelection();
                        }

                        break;
                    case MouseButtons.Right:
                        RightButtonDown = true;

                        break;


                }
                control.Invalidate();
            }

            /// <summary>
            /// A right release within 5 pixels of the press counts as a click. With Control held,
            /// it adds a key at that time holding the object's value. With keys already selected,
            /// it opens a menu for them. Otherwise the key under the press is selected and a
            /// single-key menu opens, or on an empty spot an add-key menu opens.
            /// </summary>
            private void control_MouseUp(object sender, MouseEventArgs e)
            {

                switch (e.Button)
                {
                    case MouseButtons.Left:
                        LeftButtonDown = false;
                        break;
                    case MouseButtons.Right:
                        RightButtonDown = false;
                        DraggingSelection = false;
                        if (Math.Abs(e.X - mouseDownX) < 5 && Math.Abs(e.Y - mouseDownY) < 5)
                        {
                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                this.AddKey(xToTime(e.X), obj.GetProperty(property), true);
                                control.Invalidate();
                            }
                            else if (SelectedKeys.Count > 0)
                            {
                                editor.TimelineContextMenu.MenuItems.Clear();
                                editor.TimelineContextMenu.MenuItems.Add("Set Values From Object", new EventHandler(SetValFromObjectSelectedKey));
                                editor.TimelineContextMenu.MenuItems.Add("Set Object From Values", new EventHandler(SetObjectFromValSelectedKey));
                                editor.TimelineContextMenu.MenuItems.Add("Delete Keys", new EventHandler(DeleteSelectedKeys));

                                editor.TimelineContextMenu.Show(control, new System.Drawing.Point(e.X, e.Y));
                            }
                            else
                            {
                                KeyFrame key = getKeyAt(mouseDownX, mouseDownY);
                                if (key != null)
                                {
                                    SelectedKeys.Add(key);
                                    key.Selected = true;
                                    RefreshSelection();

                                    editor.TimelineContextMenu.MenuItems.Clear();
                                    editor.TimelineContextMenu.MenuItems.Add("Set Value From Object", new EventHandler(SetValFromObjectSelectedKey));
                                    editor.TimelineContextMenu.MenuItems.Add("Set Object From Value", new EventHandler(SetObjectFromValSelectedKey));
                                    editor.TimelineContextMenu.MenuItems.Add("Delete Key", new EventHandler(DeleteSelectedKeys));

                                    editor.TimelineContextMenu.Show(control, new System.Drawing.Point(e.X, e.Y));
                                }
                                else
                                {
                                    editor.TimelineContextMenu.MenuItems.Clear();
                                    editor.TimelineContextMenu.MenuItems.Add("Add CurrentValue Key", new EventHandler(this.AddCVKey));
                                    editor.TimelineContextMenu.MenuItems.Add("Add Interpolated Key", new EventHandler(this.AddInterpKey));

                                    editor.TimelineContextMenu.Show(control, new System.Drawing.Point(e.X, e.Y));
                                }

                            }




                        }

                        RefreshSelection();
                        break;
                }

            }

            /// <summary>
            /// Only right-button drags move keys, and left-button movement is ignored.
            /// </summary>
            private void control_MouseMove(object sender, MouseEventArgs e)
            {
                if (LeftButtonDown)
                {
                    return;
                }
                if (RightButtonDown)
                {
                    if (DraggingSelection == false && SelectedKeys.Count > 0)
                    {
                        if (Math.Abs(e.X - mouseDownX) < 5 && Math.Abs(e.Y - mouseDownY) < 5)
                        {
                            // Dragging starts on a move with keys selected while the pointer is
                            // within 5 pixels of the press, and records each key's start time.
                            DraggingSelection = true;
                            DragOffsets = new float[SelectedKeys.Count];
                            for (int i = 0; i < SelectedKeys.Count; i++)
                                DragOffsets[i] = ((KeyFrame)SelectedKeys[i]).Time;
                        }
                    }

                    if (DraggingSelection)
                    {
                        for (int i = 0; i < SelectedKeys.Count; i++)
                        {
                            KeyFrame key = (KeyFrame)SelectedKeys[i];
                            int dx = -1;
                            if (e.X > last_x)
                                dx = 1;
                            // Example: width 400, MaxTime 2, press at x 100 and pointer at x 140
                            // give a delta of 0.2, so a key that started at 1.0 moves to 1.2,
                            // within the clamp of 0 to 120.
                            float NewTime = DragOffsets[i] + (xToTime(e.X) - xToTime(mouseDownX));
                            if (NewTime < 0)
                                NewTime = 0.0f;
                            if (NewTime > 120)
                                NewTime = 120.0f;
                            float SnappedTime = NewTime;
                            const float SnapToMax = .5f;
                            if (editor.checkBox1.Checked) // snap
                            {
                                // Rounds to the nearest multiple of KeySnap. Example: step 0.1 and
                                // 0.26 give 0.2 first, and since 0.06 is at least 0.05 the result
                                // becomes 0.3. An unchanged time ends the whole event, so later
                                // selected keys are not moved in this step.
                                SnappedTime = (int)(NewTime / editor.KeySnap) * editor.KeySnap;
                                if (NewTime - SnappedTime >= (editor.KeySnap * SnapToMax))
                                    SnappedTime += editor.KeySnap;
                                if (SnappedTime == key.Time)
                                    return;
                            }

                            // The key is unfiled first so the collision test below cannot find the
                            // key itself.
                            keys.Remove(key.Time);



                            if (editor.checkBox1.Checked)
                            {
                                int Reset = 10;

                                // The collision test is by pixel, within keyRadius, so snapped
                                // keys cannot overlap on screen. The key steps one KeySnap in the
                                // drag's direction. Reaching zero, or the counter that starts at
                                // 10 dropping below zero, files the key back and abandons the
                                // step.
                                while (getKeyAt(timeToX(SnappedTime), control.Height / 2) != null)
                                {
                                    Reset--;
                                    SnappedTime += editor.KeySnap * dx;
                                    if (SnappedTime <= 0 || Reset < 0)
                                    {
                                        keys.Add(key.Time, key);
                                        last_x = e.X;
                                        return;
                                    }
                                }
                            }
                            else if (keys.Contains(SnappedTime))
                            {
                                keys.Add(key.Time, key);
                                return;
                            }

                            // The framework gets the old and new time before key.Time changes, and
                            // the key is filed again under its new time. A key dragged past
                            // MaxTime extends the timeline before the tracks are redrawn.
                            UIFramework.SetTimelineKeyTime(key.Property.editor.Object.objectId, key.Property.obj.objectId, key.Property.property, key.Time, SnappedTime);
                            key.Time = SnappedTime;
                            keys.Add(key.Time, key);
                            if (key.Time > editor.MaxTime)
                                editor.MaxTime = key.Time;
                            editor.RefreshNodes();
                            last_x = e.X;
                        }
                       
                    }
                }
            }

            #endregion
        }
	}
}
