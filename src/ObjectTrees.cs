/*
 * Hosts the editor's object window: a class tree docked at the top, a thin splitter, and a tab
 * control whose one page is filled by an object tree that allows drag-and-drop and label editing.
 * Window position and size are copied into an EditorOptions object once SetEditorOptions has
 * supplied one. Key events on the window are passed to the owning main form's key handlers.
 */
namespace Editor
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class ObjectTrees : System.Windows.Forms.Form
	{
		public MWControlSuite.MWTreeView ClassTreeList;
		public System.Windows.Forms.Panel ObjectsWindowPanel;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TabControl EditorTabObjectTypes;
		private System.Windows.Forms.TabPage EditorTabVisuals;
		public MWControlSuite.MWTreeView ObjectTree;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Target of the forwarded key events; both key handlers skip forwarding when it is null.
		/// </summary>
		private MainForm m_MainForm = null;
		private EditorOptions editorOptions;

		public ObjectTrees(MainForm mainForm)
		{
			m_MainForm = mainForm;
			InitializeComponent();
			editorOptions = null;
		}

		/// <summary>
		/// Until this is called, moves and resizes of the window are not recorded.
		/// </summary>
		public void SetEditorOptions( EditorOptions options )
		{
			editorOptions = options;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.ClassTreeList = new MWControlSuite.MWTreeView();
			this.ObjectsWindowPanel = new System.Windows.Forms.Panel();
			this.EditorTabObjectTypes = new System.Windows.Forms.TabControl();
			this.EditorTabVisuals = new System.Windows.Forms.TabPage();
			this.ObjectTree = new MWControlSuite.MWTreeView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.ObjectsWindowPanel.SuspendLayout();
			this.EditorTabObjectTypes.SuspendLayout();
			this.EditorTabVisuals.SuspendLayout();
			this.SuspendLayout();
			// 
			// ClassTreeList
			// 
			this.ClassTreeList.Dock = System.Windows.Forms.DockStyle.Top;
			this.ClassTreeList.HideSelection = false;
			this.ClassTreeList.ImageIndex = -1;
			this.ClassTreeList.Location = new System.Drawing.Point(0, 0);
			this.ClassTreeList.MultiSelect = MWControlSuite.TreeViewMultiSelect.Multi;
			this.ClassTreeList.Name = "ClassTreeList";
			this.ClassTreeList.RubberbandGradientBlend = new MWControlSuite.MWRubberbandGradientBlend[0];
			this.ClassTreeList.RubberbandGradientColorBlend = new MWControlSuite.MWRubberbandGradientColorBlend[0];
			this.ClassTreeList.SelectedImageIndex = -1;
			this.ClassTreeList.Size = new System.Drawing.Size(192, 176);
			this.ClassTreeList.TabIndex = 14;
			// 
			// ObjectsWindowPanel
			// 
			this.ObjectsWindowPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.EditorTabObjectTypes,
																							 this.splitter1,
																							 this.ClassTreeList});
			this.ObjectsWindowPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ObjectsWindowPanel.Location = new System.Drawing.Point(0, 0);
			this.ObjectsWindowPanel.Name = "ObjectsWindowPanel";
			this.ObjectsWindowPanel.Size = new System.Drawing.Size(192, 670);
			this.ObjectsWindowPanel.TabIndex = 17;
			// 
			// EditorTabObjectTypes
			// 
			this.EditorTabObjectTypes.Controls.AddRange(new System.Windows.Forms.Control[] {
																							   this.EditorTabVisuals});
			this.EditorTabObjectTypes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.EditorTabObjectTypes.Location = new System.Drawing.Point(0, 179);
			this.EditorTabObjectTypes.Name = "EditorTabObjectTypes";
			this.EditorTabObjectTypes.SelectedIndex = 0;
			this.EditorTabObjectTypes.Size = new System.Drawing.Size(192, 491);
			this.EditorTabObjectTypes.TabIndex = 18;
			// 
			// EditorTabVisuals
			// 
			this.EditorTabVisuals.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.ObjectTree});
			this.EditorTabVisuals.Location = new System.Drawing.Point(4, 22);
			this.EditorTabVisuals.Name = "EditorTabVisuals";
			this.EditorTabVisuals.Size = new System.Drawing.Size(184, 465);
			this.EditorTabVisuals.TabIndex = 0;
			this.EditorTabVisuals.Text = "Objects";
			// 
			// ObjectTree
			// 
			this.ObjectTree.AllowDrop = true;
			this.ObjectTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ObjectTree.HideSelection = false;
			this.ObjectTree.ImageIndex = -1;
			this.ObjectTree.LabelEdit = true;
			this.ObjectTree.Location = new System.Drawing.Point(0, 0);
			this.ObjectTree.Name = "ObjectTree";
			this.ObjectTree.RubberbandGradientBlend = new MWControlSuite.MWRubberbandGradientBlend[0];
			this.ObjectTree.RubberbandGradientColorBlend = new MWControlSuite.MWRubberbandGradientColorBlend[0];
			this.ObjectTree.SelectedImageIndex = -1;
			this.ObjectTree.Size = new System.Drawing.Size(184, 465);
			this.ObjectTree.TabIndex = 13;
			// 
			// splitter1
			// 
			this.splitter1.Cursor = System.Windows.Forms.Cursors.VSplit;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 176);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(192, 3);
			this.splitter1.TabIndex = 17;
			this.splitter1.TabStop = false;
			// 
			// ObjectTrees
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(192, 670);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ObjectsWindowPanel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ObjectTrees";
			this.Text = "Objects";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ObjectTrees_KeyDown);
			this.Resize += new System.EventHandler(this.ObjectTrees_Resize);
			this.Move += new System.EventHandler(this.ObjectTrees_Move);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ObjectTrees_KeyUp);
			this.ObjectsWindowPanel.ResumeLayout(false);
			this.EditorTabObjectTypes.ResumeLayout(false);
			this.EditorTabVisuals.ResumeLayout(false);
			this.ResumeLayout(false);

		}
				

		private void ObjectTrees_Move(object sender, System.EventArgs e)
		{
			if ( editorOptions != null )
			{
				editorOptions.m_ObjectsWindowLeft = this.Left;
				editorOptions.m_ObjectsWindowTop = this.Top;
				editorOptions.m_ObjectsWindowWidth = this.Width;
				editorOptions.m_ObjectsWindowHeight = this.Height;
			}
		}

		/// <summary>
		/// Writes the same four values as the move handler, so the stored bounds stay current after
		/// either kind of change.
		/// </summary>
		private void ObjectTrees_Resize(object sender, System.EventArgs e)
		{
			if ( editorOptions != null )
			{
				editorOptions.m_ObjectsWindowLeft = this.Left;
				editorOptions.m_ObjectsWindowTop = this.Top;
				editorOptions.m_ObjectsWindowWidth = this.Width;
				editorOptions.m_ObjectsWindowHeight = this.Height;
			}
		}

		private void ObjectTrees_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (m_MainForm != null)
			{
				// Ready is forced to true only for the forwarded call, then the previous value is
				// restored, so the main form's flag is unchanged afterwards.
				bool oldState = m_MainForm.Ready;
				m_MainForm.Ready = true;
				m_MainForm.MainForm_KeyDown(sender, e);
				m_MainForm.Ready = oldState;
			}
		}

		private void ObjectTrees_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (m_MainForm != null)
			{
				bool oldState = m_MainForm.Ready;
				m_MainForm.Ready = true;
				m_MainForm.MainForm_KeyUp(sender, e);
				m_MainForm.Ready = oldState;
			}
		}
		
	}
}
