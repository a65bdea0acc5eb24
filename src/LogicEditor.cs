/*
 * Hosts the editor window for one logic group, with a canvas panel drawn and managed by a
 * LogicManager, a sorted list of logic instance IDs, a link-data text box and a zoom track bar.
 * Tree nodes dropped on the canvas are registered as group objects through UIFramework and placed
 * where they are dropped. Picking a list entry scrolls to, highlights and raises that object's
 * panel. Zoom and layout changes pass through one-shot timers, so a burst of events leads to a
 * single later action.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Editor
{
	public class LogicEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl LogicEditorTab;
		private System.Windows.Forms.TabPage LogicEditorTabGroups;
		private System.Windows.Forms.Panel LogicEditorToolBar;
		private System.Windows.Forms.Panel LogicBackground;
		private System.Windows.Forms.Panel DraggingPanel;
		/// <summary>
		/// Grab point inside the dragged panel, in that panel's own client coordinates, taken at
		/// mouse-down.
		/// </summary>
		private System.Drawing.Point DraggingStart;
		private System.Collections.ArrayList m_LogicObjects;
		private MainForm m_MainForm;
		public System.Drawing.Size m_CurrentPanelSize;
		private LogicManager	m_LogicManager;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TrackBar LogicEditorScroll;
		public System.Windows.Forms.ListBox VisualNames;
		private System.Windows.Forms.Splitter LogicSplitter;
		private System.Windows.Forms.ColorDialog EditorColorDialog;
		private System.Windows.Forms.TextBox LogicLinkText;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label LogicLinkHelp;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		public string m_GroupsID;
		private bool	m_OkToRepaint;
		/// <summary>
		/// Source ID, output method, target ID and input method of the link passed to the latest
		/// SetHighlightedLink call, in that order.
		/// </summary>
		private string[]	m_LogicDataPassing;
		/// <summary>
		/// Set while the list's selection handler runs, so a selection change made inside it
		/// returns at once instead of re-entering.
		/// </summary>
		bool	m_SelectedIndexRecursionFix;
		private System.Windows.Forms.Timer ZoomTimer;
		private System.Windows.Forms.Timer RepaintTimer;
		private System.ComponentModel.IContainer components;

		public LogicEditor(MainForm mainForm, string groupsID)
		{
			m_MainForm = mainForm;
			m_GroupsID = groupsID;
			m_LogicObjects = new ArrayList();
			m_LogicDataPassing = new string[] { "", "", "", "" };

			// Must run before the LogicManager is built, which is handed LogicBackground and
			// EditorColorDialog and would otherwise get nulls.
			InitializeComponent();

			m_LogicManager = new LogicManager(this, LogicBackground, EditorColorDialog);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// Disposes the container that owns the zoom and repaint timers.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.LogicEditorTab = new System.Windows.Forms.TabControl();
			this.LogicEditorTabGroups = new System.Windows.Forms.TabPage();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.LogicLinkText = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.LogicLinkHelp = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.VisualNames = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.LogicSplitter = new System.Windows.Forms.Splitter();
			this.LogicEditorToolBar = new System.Windows.Forms.Panel();
			this.LogicEditorScroll = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.LogicBackground = new System.Windows.Forms.Panel();
			this.EditorColorDialog = new System.Windows.Forms.ColorDialog();
			this.ZoomTimer = new System.Windows.Forms.Timer(this.components);
			this.RepaintTimer = new System.Windows.Forms.Timer(this.components);
			this.LogicEditorTab.SuspendLayout();
			this.LogicEditorTabGroups.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.LogicEditorToolBar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.LogicEditorScroll)).BeginInit();
			this.SuspendLayout();
			// 
			// LogicEditorTab
			// 
			this.LogicEditorTab.Controls.Add(this.LogicEditorTabGroups);
			this.LogicEditorTab.Dock = System.Windows.Forms.DockStyle.Right;
			this.LogicEditorTab.Location = new System.Drawing.Point(584, 0);
			this.LogicEditorTab.Name = "LogicEditorTab";
			this.LogicEditorTab.SelectedIndex = 0;
			this.LogicEditorTab.Size = new System.Drawing.Size(168, 574);
			this.LogicEditorTab.TabIndex = 0;
			// 
			// LogicEditorTabGroups
			// 
			this.LogicEditorTabGroups.Controls.Add(this.splitter1);
			this.LogicEditorTabGroups.Controls.Add(this.panel2);
			this.LogicEditorTabGroups.Controls.Add(this.panel1);
			this.LogicEditorTabGroups.Location = new System.Drawing.Point(4, 22);
			this.LogicEditorTabGroups.Name = "LogicEditorTabGroups";
			this.LogicEditorTabGroups.Size = new System.Drawing.Size(160, 548);
			this.LogicEditorTabGroups.TabIndex = 0;
			this.LogicEditorTabGroups.Text = "Properties";
			// 
			// splitter1
			// 
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 226);
			this.splitter1.MinExtra = 5;
			this.splitter1.MinSize = 5;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(160, 4);
			this.splitter1.TabIndex = 7;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel4);
			this.panel2.Controls.Add(this.label3);
			this.panel2.Controls.Add(this.LogicLinkHelp);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.DockPadding.Top = 3;
			this.panel2.Location = new System.Drawing.Point(0, 226);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(160, 322);
			this.panel2.TabIndex = 6;
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.LogicLinkText);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 19);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(160, 255);
			this.panel4.TabIndex = 5;
			// 
			// LogicLinkText
			// 
			this.LogicLinkText.AcceptsReturn = true;
			this.LogicLinkText.AcceptsTab = true;
			this.LogicLinkText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogicLinkText.Enabled = false;
			this.LogicLinkText.Location = new System.Drawing.Point(0, 0);
			this.LogicLinkText.Multiline = true;
			this.LogicLinkText.Name = "LogicLinkText";
			this.LogicLinkText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.LogicLinkText.Size = new System.Drawing.Size(160, 255);
			this.LogicLinkText.TabIndex = 1;
			this.LogicLinkText.Text = "";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.SystemColors.Info;
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(0, 3);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Link Property";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// LogicLinkHelp
			// 
			this.LogicLinkHelp.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LogicLinkHelp.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.LogicLinkHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LogicLinkHelp.Location = new System.Drawing.Point(0, 274);
			this.LogicLinkHelp.Name = "LogicLinkHelp";
			this.LogicLinkHelp.Size = new System.Drawing.Size(160, 48);
			this.LogicLinkHelp.TabIndex = 4;
			this.LogicLinkHelp.Text = "link Help..";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(160, 226);
			this.panel1.TabIndex = 5;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.VisualNames);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 14);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(160, 212);
			this.panel3.TabIndex = 3;
			// 
			// VisualNames
			// 
			this.VisualNames.Dock = System.Windows.Forms.DockStyle.Fill;
			this.VisualNames.Location = new System.Drawing.Point(0, 0);
			this.VisualNames.Name = "VisualNames";
			this.VisualNames.Size = new System.Drawing.Size(160, 212);
			this.VisualNames.Sorted = true;
			this.VisualNames.TabIndex = 0;
			this.VisualNames.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VisualNames_MouseDown);
			this.VisualNames.SelectedIndexChanged += new System.EventHandler(this.VisualNames_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.SystemColors.Info;
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 14);
			this.label2.TabIndex = 2;
			this.label2.Text = "Object Instance List";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// LogicSplitter
			// 
			this.LogicSplitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LogicSplitter.Dock = System.Windows.Forms.DockStyle.Right;
			this.LogicSplitter.Location = new System.Drawing.Point(576, 0);
			this.LogicSplitter.Name = "LogicSplitter";
			this.LogicSplitter.Size = new System.Drawing.Size(8, 574);
			this.LogicSplitter.TabIndex = 1;
			this.LogicSplitter.TabStop = false;
			// 
			// LogicEditorToolBar
			// 
			this.LogicEditorToolBar.BackColor = System.Drawing.SystemColors.ControlLight;
			this.LogicEditorToolBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LogicEditorToolBar.Controls.Add(this.LogicEditorScroll);
			this.LogicEditorToolBar.Controls.Add(this.label1);
			this.LogicEditorToolBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.LogicEditorToolBar.Location = new System.Drawing.Point(0, 0);
			this.LogicEditorToolBar.Name = "LogicEditorToolBar";
			this.LogicEditorToolBar.Size = new System.Drawing.Size(576, 56);
			this.LogicEditorToolBar.TabIndex = 2;
			// 
			// LogicEditorScroll
			// 
			this.LogicEditorScroll.AutoSize = false;
			this.LogicEditorScroll.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogicEditorScroll.Location = new System.Drawing.Point(42, 0);
			this.LogicEditorScroll.Maximum = 100;
			this.LogicEditorScroll.Name = "LogicEditorScroll";
			this.LogicEditorScroll.Size = new System.Drawing.Size(532, 54);
			this.LogicEditorScroll.TabIndex = 1;
			this.LogicEditorScroll.TabStop = false;
			this.LogicEditorScroll.TickStyle = System.Windows.Forms.TickStyle.None;
			this.LogicEditorScroll.Scroll += new System.EventHandler(this.LogicEditorScroll_Scroll);
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Left;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(42, 54);
			this.label1.TabIndex = 0;
			this.label1.Text = "ZOOM";
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// LogicBackground
			// 
			this.LogicBackground.AllowDrop = true;
			this.LogicBackground.AutoScroll = true;
			this.LogicBackground.BackColor = System.Drawing.SystemColors.Window;
			this.LogicBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LogicBackground.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogicBackground.Location = new System.Drawing.Point(0, 56);
			this.LogicBackground.Name = "LogicBackground";
			this.LogicBackground.Size = new System.Drawing.Size(576, 518);
			this.LogicBackground.TabIndex = 3;
			this.LogicBackground.Move += new System.EventHandler(this.LogicBackground_Move);
			this.LogicBackground.Resize += new System.EventHandler(this.LogicBackground_Resize);
			this.LogicBackground.SizeChanged += new System.EventHandler(this.LogicBackground_SizeChanged);
			this.LogicBackground.Paint += new System.Windows.Forms.PaintEventHandler(this.LogicBackground_Paint);
			this.LogicBackground.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LogicPanelObjectInstance_MouseDown);
			this.LogicBackground.MouseUp += new System.Windows.Forms.MouseEventHandler(this.LogicPanelObjectInstance_MouseUp);
			this.LogicBackground.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LogicPanelObjectInstance_MouseMove);
			this.LogicBackground.DragDrop += new System.Windows.Forms.DragEventHandler(this.LogicBackground_DragDrop);
			this.LogicBackground.DragOver += new System.Windows.Forms.DragEventHandler(this.LogicBackground_DragOver);
			// 
			// ZoomTimer
			// 
			this.ZoomTimer.Interval = 1000;
			this.ZoomTimer.Tick += new System.EventHandler(this.ZoomTimer_Tick);
			// 
			// RepaintTimer
			// 
			this.RepaintTimer.Tick += new System.EventHandler(this.RepaintTimer_Tick);
			// 
			// LogicEditor
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(752, 574);
			this.Controls.Add(this.LogicBackground);
			this.Controls.Add(this.LogicEditorToolBar);
			this.Controls.Add(this.LogicSplitter);
			this.Controls.Add(this.LogicEditorTab);
			this.KeyPreview = true;
			this.Name = "LogicEditor";
			this.Text = "LogicEditor";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.LogicEditor_Closing);
			this.Load += new System.EventHandler(this.LogicEditor_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LogicEditor_KeyUp);
			this.LogicEditorTab.ResumeLayout(false);
			this.LogicEditorTabGroups.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.LogicEditorToolBar.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.LogicEditorScroll)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void LogicEditor_Load(object sender, System.EventArgs e)
		{
			// The form's Name is also the group ID passed to UIFramework and to MainForm elsewhere
			// in this class.
			m_LogicManager.m_GroupName = this.Name;
			m_LogicManager.Load(m_GroupsID);

			LogicEditorToolBar.Height = 32;
			
			RefreshHard();
		}

		private void LogicPanelObjectInstance_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A drag is already running, so a second press does not reset the grab point or the
			// dragged panel.
			if(DraggingPanel != null)
				return;		// pass to backdrop

			DraggingStart.X = e.X;
			DraggingStart.Y = e.Y;

			DraggingPanel = (Panel)sender;
		}

		private void LogicPanelObjectInstance_MouseEnter(object sender, System.EventArgs e)
		{
		}

		private void LogicPanelObjectInstance_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(DraggingPanel == null)
				return;

			// New position is the pointer's offset from the grab point added to the panel's
			// position. Grabbed at (10,5) with the panel at (100,50), a move to (14,5) gives x =
			// 14-10+100 = 104, y = 50, keeping the grab point under the cursor.
			int x = e.X - DraggingStart.X + DraggingPanel.Left;
			int y = e.Y - DraggingStart.Y + DraggingPanel.Top;

			// Clamping stops the panel from leaving the left or top edge of its parent.
			if(x < 0)
				x = 0;
			if(y < 0)
				y = 0;

			DraggingPanel.Left = x;
			DraggingPanel.Top = y;
		}

		private void LogicPanelObjectInstance_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DraggingPanel = null;
		}

		private void LogicBackground_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{	
			m_LogicManager.Paint(e);
			// Clears the flag that RepaintTimer_Tick sets once layout changes have settled.
			m_OkToRepaint = false;
		}

		public void RefreshHard()
		{
			this.Text = "Logic Editor - " + UIFramework.GetObjectName(m_LogicManager.m_GroupName);

			m_LogicManager.RefreshHard();

			// Refresh repaints at once, so the canvas shows the state the manager has just
			// rebuilt.
			LogicBackground.Refresh();
		}
		
		public void SaveWindowState()
		{
			m_LogicManager.Save();
		}

		private void LogicEditor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// State is saved before the editor is unregistered from the main form and the
			// reference dropped.
			SaveWindowState();
			m_MainForm.RemoveLogicEditor(this.Name);
			m_MainForm  = null;
		}

		private void LogicBackground_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Accepts only an ArrayList of TreeNodes stored under its type name; anything else is
			// ignored.
			ArrayList draggedNodes = (ArrayList) e.Data.GetData("System.Collections.ArrayList");
			if (draggedNodes == null)
			{
				return;
			}
			foreach(TreeNode node in draggedNodes)
			{
				ObjectProxy	op = (ObjectProxy) node.Tag;

				// A node with no proxy ends the whole drop, so later nodes in the list are
				// skipped.
				if(op == null)
					return;

				if(op.objectId == "")
				{
					MessageBox.Show("Class not supported yet");
					return;
				}
				else
				{
					string logicId = UIFramework.AddLogicGroupObject(this.Name, op.objectId);

					string className = UIFramework.GetObjectClassName(op.objectId);


					UIFramework.GetObjectInputEvents(op.objectId);
					UIFramework.GetObjectOutputEvents(op.objectId);

					// Drop coordinates arrive in screen space and are turned into canvas client
					// coordinates for placement.
					Point view  = LogicBackground.PointToClient(new Point(e.X, e.Y));

					LogicObject	obj = m_LogicManager.CreateNewObject(op.objectId, logicId, className, view.X, view.Y);
					AddLogicInstance(obj, logicId);
					// Called per dropped node; each call only restarts the repaint countdown, so
					// one repaint tick follows the whole drop.
					RefreshLayout();
				}
			}
		}

		public void AddLogicInstance(LogicObject obj, string logicID)
		{
			m_LogicObjects.Add(obj);
			// The list is sorted, so the new ID is placed alphabetically; selecting it raises the
			// selection handler, which scrolls to and highlights the panel.
			VisualNames.Items.Add(logicID);
			this.SetSelected(logicID);
		}

		private void LogicBackground_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Starts from whatever the source allows; the checks below lower it to None or set
			// Copy.
			e.Effect = e.AllowedEffect;

			ArrayList draggedNodes = (ArrayList) e.Data.GetData("System.Collections.ArrayList");
			if (draggedNodes == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			foreach(TreeNode node in draggedNodes)
			{
				// Refuses a drop of the node whose text is the name of this window's group, whose
				// id is this window's Name, so a group cannot be dropped into itself.
				if(node.Text == UIFramework.GetObjectName(this.Name))
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				ObjectProxy	op = (ObjectProxy) node.Tag;

				if(op == null)
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				if(op.objectId == "")
				{
					// Empty-ID nodes are accepted here as Copy, and DragDrop then reports them
					// with a message box.
					e.Effect = DragDropEffects.Copy;
					return;
				}
			}
		}

		public void SetSelected(string objectName)
		{
			// Returns -1 when no entry matches, in which case the selection is left as it is.
			int pos = VisualNames.FindStringExact(objectName);
			if(pos >=0)
			{
				VisualNames.SetSelected(pos, true);
			}
		}

		public void ExtentsChanged()
		{
			// Scale is the track bar's fraction of its maximum: a value of 50 of 100 gives 0.5.
			m_LogicManager.Scale((float)LogicEditorScroll.Value/(float)LogicEditorScroll.Maximum);
		}

		public void CalculatePanelSize()
		{
			// Usable width ends at the splitter's left edge; height is the client area below the
			// toolbar.
			m_CurrentPanelSize.Width = this.LogicSplitter.Left;
			m_CurrentPanelSize.Height = this.ClientSize.Height - this.LogicEditorToolBar.Height ;
		}

		private void LogicBackground_SizeChanged(object sender, System.EventArgs e)
		{
			RefreshLayout();
		}

		private void VisualNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(m_SelectedIndexRecursionFix)
				return;

			m_SelectedIndexRecursionFix = true;

			string selectedString = VisualNames.Text;
			LogicObject obj = m_LogicManager.GetObjectByLogicInstanceID(selectedString);

			if(obj == null)
			{
				// The guard is cleared on both exits, or later selections would all be ignored.
				m_SelectedIndexRecursionFix = false;
				return;
			}

			LogicBackground.ScrollControlIntoView (obj.m_LogicPanel);
			m_LogicManager.SetHighlighted(obj);
			obj.m_LogicPanel.BringToFront();

			m_SelectedIndexRecursionFix = false;
		}

		private void VisualNames_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// into special tools
			if(e.Button == MouseButtons.Right)
			{
				// IndexFromPoint gives a negative index when the pointer is below the last entry.
				int index = VisualNames.IndexFromPoint(e.X, e.Y);
				if(index >= 0)
				{
					// Selecting raises the selection handler; the steps below are repeated so the
					// object is highlighted even when that handler returns early.
					VisualNames.SetSelected(index, true);


					string selectedString = VisualNames.Text;
					LogicObject obj = m_LogicManager.GetObjectByLogicInstanceID(selectedString);

					if(obj == null)
						return;
					m_LogicManager.SetHighlighted(obj);
					LogicBackground.ScrollControlIntoView (obj.m_LogicPanel);
					obj.m_LogicPanel.BringToFront();
					m_LogicManager.ShowContextMenu(obj, VisualNames, new Point(e.X, e.Y));
				}
			}
		}

		public void SetScale(float scale)
		{
			// Setting Value in code does not raise Scroll, so the zoom timer is not started; a
			// scale above 1 gives a value past Maximum, which TrackBar rejects.
			this.LogicEditorScroll.Value = (int)(LogicEditorScroll.Maximum * scale);
			m_LogicManager.Scale(scale);
		}

		private void LogicEditorScroll_Scroll(object sender, System.EventArgs e)
		{
			// Scaling is deferred to the zoom timer's tick, which reads the track bar value at
			// that time.
			ZoomTimer.Enabled = true;
		}

		public void SetHighlightedLink(string SourceLogicObjectID, string SourceOutputMethodName, string TargetLogicObjectID, string TargetInputMethodName, bool highlight)
		{
			if(highlight)
			{
				LogicLinkText.Enabled = true;
				LogicLinkText.Text = UIFramework.GetObjectInputEventData(m_GroupsID, SourceLogicObjectID, SourceOutputMethodName, TargetLogicObjectID, TargetInputMethodName);
				LogicLinkHelp.Text ="This text will describe the output property you can add";
			}
			else
			{
				// On unhighlight the edited text is written back to the link stored by the
				// previous call, not to the one given in this call's arguments.
				UIFramework.SetObjectInputEventDataValue(m_GroupsID, m_LogicDataPassing[0], m_LogicDataPassing[1], m_LogicDataPassing[2], m_LogicDataPassing[3], LogicLinkText.Text);
				LogicLinkHelp.Text ="Link Help...";
				LogicLinkText.Enabled = false;
			}
			// Stored in both cases so the next unhighlight knows which link to save.
			m_LogicDataPassing[0] = SourceLogicObjectID;
			m_LogicDataPassing[1] = SourceOutputMethodName;
			m_LogicDataPassing[2] = TargetLogicObjectID;
			m_LogicDataPassing[3] = TargetInputMethodName;
		}

		private void LogicEditor_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview is on, so these keys reach the form even while a child control has focus.
			switch(e.KeyCode)
			{
					// delete key
				case(Keys.Delete):
					m_LogicManager.DeleteLogicObject(m_LogicManager.GetHighlightedObject());
					break;
						// f5 key refresh the logic editor
				case(Keys.F5):
					RefreshHard();
					break;
			}		
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		
		}

		private void LogicBackground_Resize(object sender, System.EventArgs e)
		{
			RefreshLayout();
		}

		private void LogicBackground_Move(object sender, System.EventArgs e)
		{
		}

		private void ZoomTimer_Tick(object sender, System.EventArgs e)
		{
			// Disabling first makes the timer fire once per enable.
			ZoomTimer.Enabled = false;
			// Layout is suspended so rescaling the panels does not trigger a layout pass per
			// panel.
			this.SuspendLayout();
			m_LogicManager.Scale((float)LogicEditorScroll.Value/(float)LogicEditorScroll.Maximum);
			this.ResumeLayout();
		}

		public void RefreshLayout()
		{
			// Stop then Start restarts the countdown, so repeated calls yield one tick after the
			// last call.
			RepaintTimer.Stop();
			RepaintTimer.Start();
		}

		private void RepaintTimer_Tick(object sender, System.EventArgs e)
		{
			m_OkToRepaint = true;
			// One-shot: the timer stops until RefreshLayout starts it again.
			RepaintTimer.Stop();
		}
	}
}
