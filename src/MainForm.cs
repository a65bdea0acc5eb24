/*
 * Drives a level and object editor whose scene lives in a native engine, reached through the
 * static UIFramework calls. The constructor loads EditorOptions and starts loadedTimer. Once the
 * form is visible, CreateWindows builds the render, property, object-tree and drag windows.
 * initTimer then initialises the engine on the render view's handle, fills the class tree and,
 * through updateWaitTimer, starts updateTimer, which polls UIFramework.Update every 50 ms and
 * reacts to its bit flags. Engine classes become ClassProxy types emitted at run time, each tree
 * node carries an ObjectProxy whose objectId ties it to the engine, and classTable and objectTable
 * index them. Property-grid edits go to the engine and onto undo and redo stacks of ObjectState
 * lists, while m_Locked pauses polling during loads and saves, which run deferred through
 * SaveTimer.
 */
namespace Editor
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Reflection.Emit;
	using System.Configuration;
	using System.IO;
	using System.Threading;

	///<summary>
	///MainForm for level/object editor
	///</summary>
	public class MainForm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.StatusBar StatusBar;
        private System.Windows.Forms.MainMenu MainMenu;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// These tool windows exist only after CreateWindows, which runs once the form is visible,
        /// so handlers that can fire earlier, such as MainForm_KeyDown and SetToolWindowsVisible,
        /// test them for null. propertyGrid, ClassTree and ObjectTree are not built by this form
        /// but taken from these windows.
        /// </summary>
        private RenderView						renderView			= null;
		private PropertyGridWindow				propertyWindow		= null;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private WindowDrag						dragView			= null;
        private ObjectTrees                     objectsWindow       = null;
        private EditorOptions                   editorOptions       = null;
        /// <summary>
        /// A one-shot 200 ms delay, created by CreateWindows, that initialises the engine; it stops
        /// itself on its first tick.
        /// </summary>
        private System.Windows.Forms.Timer			initTimer;
		/// <summary>
		/// Polls the engine every 50 ms. Only updateWaitTimer starts it, and only when
		/// FillClassTree found at least one class.
		/// </summary>
		private System.Windows.Forms.Timer				updateTimer;
		/// <summary>
		/// Adds a single 100 ms pause between filling the class tree and the first poll.
		/// </summary>
		private System.Windows.Forms.Timer				updateWaitTimer;
		/// <summary>
		/// Checks every 200 ms whether the form is visible, creates the tool windows once it is,
		/// and then stops.
		/// </summary>
		private System.Windows.Forms.Timer				loadedTimer;

		/// <summary>
		/// While true, updateTimer_Tick returns at once and RefreshSelection drops engine-selected
		/// objects from the selection instead of showing them. Load and save handlers set it. It is
		/// cleared at their end, by SaveTimer_Tick for a queued save, or by an Update result with
		/// bit 8 set.
		/// </summary>
		private bool							m_Locked			= false;
		/// <summary>
		/// Path the Save command writes to, set by a successful load or a Save As. Once it is
		/// non-empty, LoadLevel no longer loads into this process but closes the form so that Main
		/// starts a new one.
		/// </summary>
		private String							m_SaveFile			= "";
                /// <summary>
                /// File the pending save writes; SaveTimer_Tick reads it when it fires.
                /// </summary>
                private string                          m_SavePath                      = "";
                                            
                /// <summary>
                /// Unsaved-changes flag. Edits, drags, object creation and selection changes set
                /// it; queuing a save or loading a file clears it; a failed save sets it again;
                /// MainForm_Closing asks about saving while it is set.
                /// </summary>
                private bool							m_AskForConfirmSaveAtEnd		= false;
		/// <summary>
		/// Set after the Load command, so the next RefreshSelection deselects everything instead of
		/// mirroring the engine's selection, and then clears it.
		/// </summary>
		private bool							m_LoadingFile = false;
		/// <summary>
		/// Static so it outlives Application.Run. Main stores the first command-line argument here
		/// before the form exists, and initTimer_Tick opens it and clears it. LoadLevel sets it
		/// again before closing the form, which makes Main relaunch the editor on that file.
		/// </summary>
		public static string					m_FileToLoadNext	= "";
		/// <summary>
		/// Splash window. It is made visible only when logo.bmp exists in the current directory,
		/// and IntroImageTimer hides it.
		/// </summary>
		private IntroImage						m_IntroImage		= null;
        private WaitForm                        m_WaitForm          = null;

        /// <summary>
        /// Maps an engine class name to its ClassProxy and is filled by FillClassTree; a rebuild
        /// replaces entries by name without clearing the table.
        /// </summary>
        private Hashtable						classTable						= new Hashtable();
		/// <summary>
		/// Maps an engine object id to the ObjectProxy tagged on that object's tree node; GetObject
		/// and ObjectState.Revert use it.
		/// </summary>
		private Hashtable						objectTable						= new Hashtable();

        /// <summary>
        /// Both trees are controls owned by the objects window and are assigned in CreateWindows;
        /// they are null before that.
        /// </summary>
        public  MWControlSuite.MWTreeView ObjectTree;
        public MWControlSuite.MWTreeView ClassTree;
		/// <summary>
		/// Set once the engine is initialised. Key shortcuts, SetGridSize and the focus
		/// notifications do nothing until then.
		/// </summary>
		public bool						Ready = false;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.Panel EditorButtons;
		private System.Windows.Forms.CheckBox ToolShowScreenBox;
		private System.Windows.Forms.TextBox Tool_GridSize;
		private System.Windows.Forms.CheckBox Tool_GridEnabled;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox UIEditor_Group0;
		private System.Windows.Forms.GroupBox UIEditor_Group1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.Windows.Forms.MenuItem menuItem22;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem menuItem24;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.MenuItem menuItem25;
		private System.Windows.Forms.MenuItem menuItem26;
		private System.Windows.Forms.MenuItem menuItem27;
		private System.Windows.Forms.MenuItem menuItem28;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Panel ObjectsPanel;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel PropertiesPanelHost;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.MenuItem menuItem29;
		private System.Windows.Forms.MenuItem menuItem30;
		private System.Windows.Forms.MenuItem menuItem31;
		private System.Windows.Forms.MenuItem menuItem33;
		private System.Windows.Forms.MenuItem menuItem34;
		private System.Windows.Forms.MenuItem menuItem35;
		private System.Windows.Forms.MenuItem menuItem37;
		private System.Windows.Forms.MenuItem menuItem38;
		private System.Windows.Forms.MenuItem menuItem39;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;

		/// <summary>
		/// Stopping first makes this run once. The engine receives the render view's native window
		/// handle, so CreateWindows must already have built the render view. When the engine
		/// reports no classes, FillClassTree returns false and polling never starts, though Ready
		/// still becomes true. The grid and snap settings reach the engine only through the
		/// LoadWindowLayout call here, because SetGridSize sends nothing while Ready is false.
		/// </summary>
		private unsafe void initTimer_Tick(object sender, EventArgs e)
		{
			initTimer.Stop();
			UIFramework.Init(0, (int*)renderView.Handle.ToPointer());

			if(FillClassTree())
			{
				updateWaitTimer.Start();
			}
			Ready = true;
			LoadWindowLayout();
			this.IntroImageTimer.Start();

			// A file given on the command line, as by the restart in Main, is opened now.
			String fileToLoad		= m_FileToLoadNext;
			m_FileToLoadNext		= "";
			// When no file was given the path is empty, and LoadLevel then only unlocks and hides
			// the wait form.
			LoadLevel(fileToLoad);
		}

		/// <summary>
		/// Open logic editors, looked up by group id in GetLogicEditor; timeline editors below are
		/// keyed by object id.
		/// </summary>
		private ArrayList		m_LogicWindows = new ArrayList(10);
		private Hashtable		m_TimelineWindows = new Hashtable(10);

		/// <summary>
		/// UIFramework.Update returns a set of flags handled in this order: 8 hides the wait form
		/// and unlocks, 4 rebuilds the object tree, 2 reloads the grid's values and 1 mirrors the
		/// engine's selection. A result of 5 therefore rebuilds the tree and then refreshes the
		/// selection a second time on the new nodes. While m_Locked is set the engine is not polled
		/// at all.
		/// </summary>
		private void updateTimer_Tick(object sender, EventArgs e)
		{
			if(m_Locked) return;

			int result	= UIFramework.Update();


			if((result & 8) == 8)
			{
				SetWaitFormVisible(false);
				m_Locked	= false;
			}

				
			if((result & 4) == 4)	// Objects added or removed from scene
			{
				// The tree is emptied first. RefreshSelection then finds no nodes and gives the
				// grid an empty selection, RebuildClassDefinitions has no nodes to rebuild and
				// only clears objectTable, and FillObjectTree refills it with proxies of the new
				// class types.
				ObjectTree.ClearSelNodes();
				ObjectTree.Nodes.Clear();
				RefreshSelection();
				RebuildClassDefinitions();
				FillObjectTree(ObjectTree.Nodes, UIFramework.GetRootObjectIds());
			}
			if((result & 2) == 2)	// Object members changed in dragwindow
			{
				RefreshSelectedObjectProperties();
			}
			if((result & 1) == 1)	// Selection changed in dragwindow
			{
				RefreshSelection();
			}
			else
			{
				// Without a selection change, CreateWindows is called; after its first run it
				// returns immediately because the render view exists.
				CreateWindows();
			}
		}
		private int objectCount = 0;

        /// <summary>
        /// Reset All clears nothing unless the user answers Yes.
        /// </summary>
        private void menuItem23_Click(object sender, System.EventArgs e)
        {
            // Clear all objects
            DialogResult result = MessageBox.Show("Are you sure you want to delete all objects?", "Object Delete Confirmation", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                ResetAll();
            }
        }

        /// <summary>
        /// Empties both trees and resets the engine, then rebuilds the class tree and lists the
        /// engine's objects from GetObjectIds, where the loading code uses GetRootObjectIds.
        /// </summary>
        private void ResetAll()
        {
            ClassTree.ClearSelNodes();
            ClassTree.Nodes.Clear();
            ObjectTree.ClearSelNodes();
            ObjectTree.Nodes.Clear();
            UIFramework.Reset();

            // Clear type stuff
            this.EnumeratedTypes.Clear();

            // The enum cache is emptied before this call, so a custom type the engine no longer
            // reports cannot still map to an enum from an earlier build.
            FillClassTree();
            this.FillObjectTree(ObjectTree.Nodes, UIFramework.GetObjectIds());

        }

        private void menuItem24_Click(object sender, System.EventArgs e)
        {
            RebuildClassDefinitions();
        }
		/// <summary>
		/// Maps a custom type name to the enum type FillClassTree emitted for it. Properties whose
		/// engine custom type is listed here appear in the grid as that enum.
		/// </summary>
		private Hashtable EnumeratedTypes = new Hashtable();

		/// <summary>
		/// Runs after each import command. The grid is emptied first because it holds proxies of
		/// the old emitted types. FillClassTree must run before RebuildProxyObjects, which looks up
		/// each node's class in the refilled classTable and swaps in a proxy of the new type.
		/// </summary>
		private void RebuildClassDefinitions()
        {
            ClassTree.ClearSelNodes();
            ClassTree.Nodes.Clear();
            propertyGrid.SelectedObject = null;
            propertyGrid.SelectedObjects = null;
            FillClassTree();
            objectTable.Clear();
            RebuildProxyObjects(ObjectTree.Nodes);
        }

        /// <summary>
        /// Walks the object tree and replaces each node's proxy with a new instance of its class's
        /// current type, keeping the object id and registering it in objectTable. A node with no
        /// proxy, no engine class, or a class missing from classTable keeps its old tag, and its
        /// children are not visited.
        /// </summary>
        private void RebuildProxyObjects(TreeNodeCollection Nodes)
        {
            foreach (TreeNode Node in Nodes)
            {
                ObjectProxy proxy = (ObjectProxy)Node.Tag;
                if (proxy != null)
                {
                    string Id = proxy.objectId;
                    string ClassName = UIFramework.GetObjectClassName(Id);
                    if (ClassName != null)
                    {
                        ClassProxy classproxy = (ClassProxy)classTable[ClassName];
                        if (classproxy != null)
                        {
                            this.m_AskForConfirmSaveAtEnd = true;
                            ObjectProxy newproxy = classproxy.CreateObject();

                            newproxy.objectId = Id;
                            objectTable[newproxy.objectId] = newproxy;
                            Node.Tag = newproxy;

                            RebuildProxyObjects(Node.Nodes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the drag window while it exists. dragViewClose clears the field when that window
        /// closes, so the next call builds a new one and restores its layout from editorOptions
        /// after showing it.
        /// </summary>
        public void CreateDragWindow()
		{
			if(dragView != null)
			{
				dragView.Visible	= true;
				dragView.Show();
				return;
			}

			dragView				= new WindowDrag(this, this.editorOptions);
			dragView.Show();

			dragView.LoadWindowLayout(this.editorOptions);
		}

		/// <summary>
		/// Copies the main window bounds and the grid settings from editorOptions onto the form and
		/// its toolbar controls, then SetGridSize passes them to the engine once Ready. When all
		/// three windows are detached, the stored height is forced to 100 pixels, leaving room for
		/// the menu and toolbar.
		/// </summary>
		public void LoadWindowLayout()
		{
			if((editorOptions.m_AttachObjectsWindow == false) && (editorOptions.m_AttachPropertiesWindow == false) && (editorOptions.m_AttachRenderWindow == false))
			{
				editorOptions.m_MainWindowHeight	= 100;
			}
			this.Left				= editorOptions.m_MainWindowLeft;
			this.Top				= editorOptions.m_MainWindowTop;
			this.Width				= editorOptions.m_MainWindowWidth;
			this.Height				= editorOptions.m_MainWindowHeight;

			Tool_GridSize.Text				= "" + editorOptions.m_GridSize;
			this.checkBox1.Checked			= editorOptions.m_GridSnapEnabled;
			this.ToolShowScreenBox.Checked	= editorOptions.m_GridVisual;
			SetGridSize();
		}


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem40;
        private System.Windows.Forms.Button undoButton;
        private System.Windows.Forms.Button redoButton;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.MenuItem menuItem32;
        
		/// <summary>
		/// Keeps the default 100 ms interval, so the wait form appears only if the message loop
		/// gets to run a tick after SetWaitFormVisible(true). A load that blocks the UI thread and
		/// hides the form again before that never shows it.
		/// </summary>
		private System.Windows.Forms.Timer WaitTimer;
		/// <summary>
		/// Fires 500 ms after a save is queued, which gives WaitTimer time to show the wait form
		/// before the blocking write.
		/// </summary>
		private System.Windows.Forms.Timer SaveTimer;
		private System.Windows.Forms.MenuItem menuItem36;
        /// <summary>
        /// Hides the splash one second after initTimer_Tick starts it.
        /// </summary>
        private System.Windows.Forms.Timer IntroImageTimer;
        private System.Windows.Forms.MenuItem menuItem41;
        private System.Windows.Forms.MenuItem menuItem42;
		///	<summary>
        /// Required method for Designer support - do not modify
        ///	the contents of this method with the code editor.
        ///	</summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.StatusBar = new System.Windows.Forms.StatusBar();
            this.MainMenu = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem42 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.menuItem24 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem32 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem27 = new System.Windows.Forms.MenuItem();
            this.menuItem28 = new System.Windows.Forms.MenuItem();
            this.menuItem25 = new System.Windows.Forms.MenuItem();
            this.menuItem26 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuItem39 = new System.Windows.Forms.MenuItem();
            this.menuItem29 = new System.Windows.Forms.MenuItem();
            this.menuItem30 = new System.Windows.Forms.MenuItem();
            this.menuItem31 = new System.Windows.Forms.MenuItem();
            this.menuItem33 = new System.Windows.Forms.MenuItem();
            this.menuItem34 = new System.Windows.Forms.MenuItem();
            this.menuItem35 = new System.Windows.Forms.MenuItem();
            this.menuItem37 = new System.Windows.Forms.MenuItem();
            this.menuItem38 = new System.Windows.Forms.MenuItem();
            this.menuItem40 = new System.Windows.Forms.MenuItem();
            this.menuItem41 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem36 = new System.Windows.Forms.MenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.EditorButtons = new System.Windows.Forms.Panel();
            this.clearButton = new System.Windows.Forms.Button();
            this.redoButton = new System.Windows.Forms.Button();
            this.undoButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.UIEditor_Group0 = new System.Windows.Forms.GroupBox();
            this.ToolShowScreenBox = new System.Windows.Forms.CheckBox();
            this.UIEditor_Group1 = new System.Windows.Forms.GroupBox();
            this.Tool_GridSize = new System.Windows.Forms.TextBox();
            this.Tool_GridEnabled = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ObjectsPanel = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.PropertiesPanelHost = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.WaitTimer = new System.Windows.Forms.Timer(this.components);
            this.SaveTimer = new System.Windows.Forms.Timer(this.components);
            this.IntroImageTimer = new System.Windows.Forms.Timer(this.components);
            this.EditorButtons.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.UIEditor_Group0.SuspendLayout();
            this.UIEditor_Group1.SuspendLayout();
            this.SuspendLayout();
            // 
            // StatusBar
            // 
            this.StatusBar.Location = new System.Drawing.Point(0, 423);
            this.StatusBar.Name = "StatusBar";
            this.StatusBar.Size = new System.Drawing.Size(768, 22);
            this.StatusBar.TabIndex = 0;
            this.StatusBar.Visible = false;
            // 
            // MainMenu
            // 
            this.MainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem10,
            this.menuItem14,
            this.menuItem27,
            this.menuItem25,
            this.menuItem4,
            this.menuItem2});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem8,
            this.menuItem42,
            this.menuItem9,
            this.menuItem7,
            this.menuItem23,
            this.menuItem24,
            this.menuItem3,
            this.menuItem6,
            this.menuItem32});
            this.menuItem1.Text = "&File";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 0;
            this.menuItem8.Text = "Save &As";
            this.menuItem8.Click += new System.EventHandler(this.saveLayout);
            // 
            // menuItem42
            // 
            this.menuItem42.Index = 1;
            this.menuItem42.Text = "&Save";
            this.menuItem42.Click += new System.EventHandler(this.menuItem42_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 2;
            this.menuItem9.Text = "&Load";
            this.menuItem9.Click += new System.EventHandler(this.loadLayout);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 3;
            this.menuItem7.Text = "Load With New Working Path";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // menuItem23
            // 
            this.menuItem23.Index = 4;
            this.menuItem23.Text = "Reset &All";
            this.menuItem23.Click += new System.EventHandler(this.menuItem23_Click);
            // 
            // menuItem24
            // 
            this.menuItem24.Index = 5;
            this.menuItem24.Text = "&Reset Class Definitions";
            this.menuItem24.Click += new System.EventHandler(this.menuItem24_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 6;
            this.menuItem3.Text = "Set &Working Path";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 7;
            this.menuItem6.Text = "&Merge";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItem32
            // 
            this.menuItem32.Index = 8;
            this.menuItem32.Text = "E&xit";
            this.menuItem32.Click += new System.EventHandler(this.menuItem32_Click_1);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 1;
            this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem11,
            this.menuItem12,
            this.menuItem13,
            this.menuItem5});
            this.menuItem10.Text = "&Images";
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 0;
            this.menuItem11.Text = "Import Image...";
            this.menuItem11.Click += new System.EventHandler(this.BrowseForImportImage);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 1;
            this.menuItem12.Text = "Import Directory...";
            this.menuItem12.Click += new System.EventHandler(this.BrowseForImportImages);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 2;
            this.menuItem13.Text = "Import Sheets...";
            this.menuItem13.Click += new System.EventHandler(this.BrowseForImportImageSheet);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 3;
            this.menuItem5.Text = "Refresh Images";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click_1);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 2;
            this.menuItem14.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem15});
            this.menuItem14.Text = "F&onts";
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 0;
            this.menuItem15.Text = "Import Font...";
            this.menuItem15.Click += new System.EventHandler(this.BrowseForImportFont);
            // 
            // menuItem27
            // 
            this.menuItem27.Index = 3;
            this.menuItem27.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem28});
            this.menuItem27.Text = "&Sounds";
            // 
            // menuItem28
            // 
            this.menuItem28.Index = 0;
            this.menuItem28.Text = "Import Sound...";
            this.menuItem28.Click += new System.EventHandler(this.menuItem28_Click);
            // 
            // menuItem25
            // 
            this.menuItem25.Index = 4;
            this.menuItem25.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem26});
            this.menuItem25.Text = "&Custom";
            // 
            // menuItem26
            // 
            this.menuItem26.Index = 0;
            this.menuItem26.Text = "Import Object...";
            this.menuItem26.Click += new System.EventHandler(this.menuItem26_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 5;
            this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem16,
            this.menuItem39,
            this.menuItem29,
            this.menuItem33,
            this.menuItem37,
            this.menuItem38,
            this.menuItem40,
            this.menuItem41});
            this.menuItem4.Text = "&Windows";
            // 
            // menuItem16
            // 
            this.menuItem16.Index = 0;
            this.menuItem16.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem22,
            this.menuItem17,
            this.menuItem18,
            this.menuItem19,
            this.menuItem20,
            this.menuItem21});
            this.menuItem16.Text = "Render Size";
            // 
            // menuItem22
            // 
            this.menuItem22.Index = 0;
            this.menuItem22.Text = "320x240";
            this.menuItem22.Click += new System.EventHandler(this.menuItem22_Click);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 1;
            this.menuItem17.Text = "640x480";
            this.menuItem17.Click += new System.EventHandler(this.menuItem17_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.Index = 2;
            this.menuItem18.Text = "800x600";
            this.menuItem18.Click += new System.EventHandler(this.menuItem18_Click);
            // 
            // menuItem19
            // 
            this.menuItem19.Index = 3;
            this.menuItem19.Text = "1024x768";
            this.menuItem19.Click += new System.EventHandler(this.menuItem19_Click);
            // 
            // menuItem20
            // 
            this.menuItem20.Index = 4;
            this.menuItem20.Text = "1280x960";
            this.menuItem20.Click += new System.EventHandler(this.menuItem20_Click);
            // 
            // menuItem21
            // 
            this.menuItem21.Index = 5;
            this.menuItem21.Text = "1600x1200";
            this.menuItem21.Click += new System.EventHandler(this.menuItem21_Click);
            // 
            // menuItem39
            // 
            this.menuItem39.Index = 1;
            this.menuItem39.Text = "-";
            // 
            // menuItem29
            // 
            this.menuItem29.Index = 2;
            this.menuItem29.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem30,
            this.menuItem31});
            this.menuItem29.Text = "Attach";
            // 
            // menuItem30
            // 
            this.menuItem30.Index = 0;
            this.menuItem30.Text = "Objects View";
            this.menuItem30.Click += new System.EventHandler(this.menuItem30_Click);
            // 
            // menuItem31
            // 
            this.menuItem31.Index = 1;
            this.menuItem31.Text = "Properties View";
            this.menuItem31.Click += new System.EventHandler(this.menuItem31_Click);
            // 
            // menuItem33
            // 
            this.menuItem33.Index = 3;
            this.menuItem33.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem34,
            this.menuItem35});
            this.menuItem33.Text = "Detach";
            // 
            // menuItem34
            // 
            this.menuItem34.Index = 0;
            this.menuItem34.Text = "Objects View";
            this.menuItem34.Click += new System.EventHandler(this.menuItem34_Click);
            // 
            // menuItem35
            // 
            this.menuItem35.Index = 1;
            this.menuItem35.Text = "Properties View";
            this.menuItem35.Click += new System.EventHandler(this.menuItem35_Click);
            // 
            // menuItem37
            // 
            this.menuItem37.Index = 4;
            this.menuItem37.Text = "Attach All";
            this.menuItem37.Click += new System.EventHandler(this.menuItem37_Click);
            // 
            // menuItem38
            // 
            this.menuItem38.Index = 5;
            this.menuItem38.Text = "Detach All";
            this.menuItem38.Click += new System.EventHandler(this.menuItem38_Click);
            // 
            // menuItem40
            // 
            this.menuItem40.Index = 6;
            this.menuItem40.Text = "Rearrange Timelines and Logic Groups";
            this.menuItem40.Click += new System.EventHandler(this.menuItem40_Click);
            // 
            // menuItem41
            // 
            this.menuItem41.Index = 7;
            this.menuItem41.Text = "Rearrange Editor Windows";
            this.menuItem41.Click += new System.EventHandler(this.menuItem41_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 6;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem36});
            this.menuItem2.Text = "&Help";
            // 
            // menuItem36
            // 
            this.menuItem36.Index = 0;
            this.menuItem36.Text = "Visit On-line &help";
            this.menuItem36.Click += new System.EventHandler(this.menuItem36_Click_1);
            // 
            // EditorButtons
            // 
            this.EditorButtons.Controls.Add(this.clearButton);
            this.EditorButtons.Controls.Add(this.redoButton);
            this.EditorButtons.Controls.Add(this.undoButton);
            this.EditorButtons.Controls.Add(this.groupBox1);
            this.EditorButtons.Controls.Add(this.UIEditor_Group0);
            this.EditorButtons.Controls.Add(this.UIEditor_Group1);
            this.EditorButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.EditorButtons.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.EditorButtons.Location = new System.Drawing.Point(0, 0);
            this.EditorButtons.Name = "EditorButtons";
            this.EditorButtons.Size = new System.Drawing.Size(768, 56);
            this.EditorButtons.TabIndex = 15;
            this.EditorButtons.Visible = false;
            // 
            // clearButton
            // 
            this.clearButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.clearButton.Location = new System.Drawing.Point(684, 14);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(12, 10);
            this.clearButton.TabIndex = 10;
            this.clearButton.Text = "Clear";
            this.clearButton.Visible = false;
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // redoButton
            // 
            this.redoButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.redoButton.Location = new System.Drawing.Point(496, 4);
            this.redoButton.Name = "redoButton";
            this.redoButton.Size = new System.Drawing.Size(162, 26);
            this.redoButton.TabIndex = 9;
            this.redoButton.Text = "Redo Property Change";
            this.redoButton.Click += new System.EventHandler(this.redoButton_Click);
            // 
            // undoButton
            // 
            this.undoButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.undoButton.Location = new System.Drawing.Point(336, 4);
            this.undoButton.Name = "undoButton";
            this.undoButton.Size = new System.Drawing.Size(156, 26);
            this.undoButton.TabIndex = 8;
            this.undoButton.Text = "Undo Property Change";
            this.undoButton.Click += new System.EventHandler(this.undoButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Location = new System.Drawing.Point(200, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(132, 32);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Snap";
            // 
            // checkBox1
            // 
            this.checkBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.checkBox1.Location = new System.Drawing.Point(6, 14);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(66, 14);
            this.checkBox1.TabIndex = 6;
            this.checkBox1.Text = "Enabled";
            this.checkBox1.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
            // 
            // UIEditor_Group0
            // 
            this.UIEditor_Group0.Controls.Add(this.ToolShowScreenBox);
            this.UIEditor_Group0.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.UIEditor_Group0.Location = new System.Drawing.Point(8, 6);
            this.UIEditor_Group0.Name = "UIEditor_Group0";
            this.UIEditor_Group0.Size = new System.Drawing.Size(92, 40);
            this.UIEditor_Group0.TabIndex = 5;
            this.UIEditor_Group0.TabStop = false;
            this.UIEditor_Group0.Text = "SCREEN BOX";
            // 
            // ToolShowScreenBox
            // 
			this.ToolShowScreenBox.Checked = ((bool)(configurationAppSettings.GetValue("ToolShowScreenBox.Checked", typeof(bool))));
            this.ToolShowScreenBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ToolShowScreenBox.Location = new System.Drawing.Point(6, 10);
            this.ToolShowScreenBox.Name = "ToolShowScreenBox";
            this.ToolShowScreenBox.Size = new System.Drawing.Size(82, 16);
            this.ToolShowScreenBox.TabIndex = 0;
            this.ToolShowScreenBox.Text = "Screen Box";
            this.ToolShowScreenBox.CheckedChanged += new System.EventHandler(this.ToolShowScreenBox_CheckedChanged);
            // 
            // UIEditor_Group1
            // 
            this.UIEditor_Group1.Controls.Add(this.Tool_GridSize);
            this.UIEditor_Group1.Controls.Add(this.Tool_GridEnabled);
            this.UIEditor_Group1.Controls.Add(this.label1);
            this.UIEditor_Group1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.UIEditor_Group1.Location = new System.Drawing.Point(100, -2);
            this.UIEditor_Group1.Name = "UIEditor_Group1";
            this.UIEditor_Group1.Size = new System.Drawing.Size(98, 32);
            this.UIEditor_Group1.TabIndex = 3;
            this.UIEditor_Group1.TabStop = false;
            this.UIEditor_Group1.Text = "GRID";
            // 
            // Tool_GridSize
            // 
            this.Tool_GridSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Tool_GridSize.Location = new System.Drawing.Point(52, 8);
            this.Tool_GridSize.Name = "Tool_GridSize";
            this.Tool_GridSize.Size = new System.Drawing.Size(40, 20);
            this.Tool_GridSize.TabIndex = 0;
            this.Tool_GridSize.TabStop = false;
            this.Tool_GridSize.Text = "5";
            this.Tool_GridSize.TextChanged += new System.EventHandler(this.Tool_GridSize_TextChanged);
            this.Tool_GridSize.Click += new System.EventHandler(this.Tool_GridSize_Clear);
            this.Tool_GridSize.Leave += new System.EventHandler(this.Tool_GridSize_Leave);
            // 
            // Tool_GridEnabled
            // 
			this.Tool_GridEnabled.Checked = ((bool)(configurationAppSettings.GetValue("Tool_GridEnabled.Checked", typeof(bool))));
            this.Tool_GridEnabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Tool_GridEnabled.Location = new System.Drawing.Point(36, 10);
            this.Tool_GridEnabled.Name = "Tool_GridEnabled";
            this.Tool_GridEnabled.Size = new System.Drawing.Size(14, 16);
            this.Tool_GridEnabled.TabIndex = 2;
            this.Tool_GridEnabled.Text = "checkBox1";
            this.Tool_GridEnabled.Visible = false;
            this.Tool_GridEnabled.CheckedChanged += new System.EventHandler(this.Tool_GridEnabled_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 12);
            this.label1.TabIndex = 3;
            this.label1.Text = "Grid";
            // 
            // ObjectsPanel
            // 
            this.ObjectsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.ObjectsPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ObjectsPanel.Location = new System.Drawing.Point(0, 56);
            this.ObjectsPanel.Name = "ObjectsPanel";
            this.ObjectsPanel.Size = new System.Drawing.Size(100, 367);
            this.ObjectsPanel.TabIndex = 17;
            this.ObjectsPanel.Visible = false;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(100, 56);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 367);
            this.splitter1.TabIndex = 18;
            this.splitter1.TabStop = false;
            this.splitter1.Visible = false;
            // 
            // PropertiesPanelHost
            // 
            this.PropertiesPanelHost.Dock = System.Windows.Forms.DockStyle.Right;
            this.PropertiesPanelHost.Location = new System.Drawing.Point(664, 56);
            this.PropertiesPanelHost.Name = "PropertiesPanelHost";
            this.PropertiesPanelHost.Size = new System.Drawing.Size(104, 367);
            this.PropertiesPanelHost.TabIndex = 20;
            this.PropertiesPanelHost.Visible = false;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter2.Location = new System.Drawing.Point(660, 56);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(4, 367);
            this.splitter2.TabIndex = 21;
            this.splitter2.TabStop = false;
            this.splitter2.Visible = false;
            // 
            // WaitTimer
            // 
            this.WaitTimer.Tick += new System.EventHandler(this.WaitTimer_Tick);
            // 
            // SaveTimer
            // 
            this.SaveTimer.Interval = 500;
            this.SaveTimer.Tick += new System.EventHandler(this.SaveTimer_Tick);
            // 
            // IntroImageTimer
            // 
            this.IntroImageTimer.Interval = 1000;
            this.IntroImageTimer.Tick += new System.EventHandler(this.IntroImageTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(768, 445);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.PropertiesPanelHost);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.ObjectsPanel);
            this.Controls.Add(this.EditorButtons);
            this.Controls.Add(this.StatusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Menu = this.MainMenu;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UIEditor";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.Closed += new System.EventHandler(this.MainForm_Closed);
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Leave += new System.EventHandler(this.FocusLost);
            this.Enter += new System.EventHandler(this.FocusGained);
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.EditorButtons.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.UIEditor_Group0.ResumeLayout(false);
            this.UIEditor_Group1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

	#endregion

		///	<summary>
		///	The main entry point for the application.
		///	</summary>

		[STAThread]
		static void Main(string[] cmdLine)
		{
			// Only the first argument is used, as the file to open once the engine is ready. After
			// the form closes, a non-empty m_FileToLoadNext means LoadLevel was given another file
			// while one was open. A new Editor.exe from the current directory is then started with
			// that path in quotes, which keeps a path containing spaces as one argument.
			if(cmdLine.Length > 0) m_FileToLoadNext = cmdLine[0];
			Application.Run(new MainForm());

			if(m_FileToLoadNext != "")
			{
				System.Diagnostics.Process.Start(System.Environment.CurrentDirectory + Path.DirectorySeparatorChar + "Editor.exe", "\"" + m_FileToLoadNext + "\"");
			}
		}

		/// <summary>
		/// The splash and wait forms are created first, and the wait form stays hidden until
		/// SetWaitFormVisible asks for it. Options are loaded before InitializeComponent, and the
		/// tool windows are built later, through loadedTimer.
		/// </summary>
		public MainForm()
		{
			m_IntroImage			= new IntroImage();
			m_WaitForm				= new WaitForm();

			m_WaitForm.Visible = false;

			String filename = System.Environment.CurrentDirectory + Path.DirectorySeparatorChar + "logo.bmp";

			FileInfo fi = new FileInfo(filename);
			
			if(fi.Exists)
			{
				m_IntroImage.BackgroundImage	= new Bitmap(filename);
				m_IntroImage.Visible			= true;
			}

			editorOptions			= new EditorOptions();
			editorOptions.Load();


			InitializeComponent();

			loadedTimer				= new System.Windows.Forms.Timer();
			loadedTimer.Interval	= 200;
			loadedTimer.Tick		+= new System.EventHandler(this.loadedTimer_Tick);
			loadedTimer.Start();
		}

		/// <summary>
		/// Runs once. Later calls from loadedTimer_Tick or updateTimer_Tick return at the first
		/// line, which also keeps the event handlers below from being attached twice. The render
		/// view's attach option is applied before it is shown. UpdateWindowsLayout, which needs
		/// every window to exist, then docks the objects and properties windows or leaves them
		/// floating. All three timers are created here, but only initTimer is started.
		/// </summary>
		public void CreateWindows()
		{
			if(renderView != null) return;


			renderView				= new RenderView(this);
			if(editorOptions.m_AttachRenderWindow == true)
			{
				renderView.MdiParent	= this;
			}
			renderView.Show();

			propertyWindow					= new PropertyGridWindow();
			propertyWindow.Show();
			propertyGrid					= propertyWindow.propertyGrid;

            objectsWindow                   = new ObjectTrees(this);
            objectsWindow.Show();
            ClassTree					= this.objectsWindow.ClassTreeList;
            ClassTree.Sorted			= true;
            ObjectTree					= this.objectsWindow.ObjectTree;

            // 
            // CreateDragWindow
            // 
            CreateDragWindow();


			
			// 
			// ObjectTree
			// 
			ObjectTree.AllowDrop = true;
			this.ObjectTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ObjectTree.HideSelection = false;
			this.ObjectTree.ImageIndex = -1;
			this.ObjectTree.LabelEdit = true;
			this.ObjectTree.Name = "ObjectTree";
			this.ObjectTree.RubberbandGradientBlend = new MWControlSuite.MWRubberbandGradientBlend[0];
			this.ObjectTree.RubberbandGradientColorBlend = new MWControlSuite.MWRubberbandGradientColorBlend[0];
			this.ObjectTree.SelectedImageIndex = -1;
			this.ObjectTree.TabIndex = 13;
			this.ObjectTree.DoubleClick += new System.EventHandler(this.ObjectTree_DoubleClick);
			this.ObjectTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ObjectNodeSelected);
			this.ObjectTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.ObjectTreeDragDrop);
			this.ObjectTree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.ObjectTree_BeforeLabelEdit);
			this.ObjectTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ObjectTree_KeyUp);
			this.ObjectTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ObjectTree_KeyDown);
			this.ObjectTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.ObjectTree_AfterLabelEdit);
			this.ObjectTree.DragOver += new System.Windows.Forms.DragEventHandler(this.ObjectTreeDragOver);
			this.ObjectTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ObjectTreeItemDrag);

			// 
			// ClassTree
			// 
			this.ClassTree.Dock						= System.Windows.Forms.DockStyle.Top;
			this.ClassTree.HideSelection			= false;
            this.ClassTree.ImageIndex = -1;
			// The class tree allows one selection at a time. Both trees share ObjectNodeSelected,
			// and a class node's proxy has an empty objectId, so selecting it edits the class's
			// default values.
			this.ClassTree.MultiSelect				= MWControlSuite.TreeViewMultiSelect.Off;
			this.ClassTree.Name = "ClassTree";
			this.ClassTree.RubberbandGradientBlend = new MWControlSuite.MWRubberbandGradientBlend[0];
			this.ClassTree.RubberbandGradientColorBlend = new MWControlSuite.MWRubberbandGradientColorBlend[0];
			this.ClassTree.SelectedImageIndex = -1;
			this.ClassTree.TabIndex					= 13;
			this.ClassTree.DoubleClick				+= new System.EventHandler(this.ClassTreeItemDoubleClick);
			this.ClassTree.AfterSelect				+= new System.Windows.Forms.TreeViewEventHandler(this.ObjectNodeSelected);
			this.ClassTree.ItemDrag					+= new System.Windows.Forms.ItemDragEventHandler(this.ClassTreeItemDrag);




			// 
			// propertyGrid
			// 
			this.propertyGrid.CommandsVisibleIfAvailable	= true;
			this.propertyGrid.LargeButtons					= false;
			this.propertyGrid.LineColor						= System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid.Name							= "propertyGrid";
			this.propertyGrid.TabIndex						= 9;
			this.propertyGrid.Text							= "propertyGrid1";
			this.propertyGrid.ViewBackColor					= System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor					= System.Drawing.SystemColors.WindowText;
			// Grid edits reach the engine and the undo stack only through this handler.
			this.propertyGrid.PropertyValueChanged			+= new System.Windows.Forms.PropertyValueChangedEventHandler(this.ObjectPropertyChanged);

            UpdateWindowsLayout();

			this.initTimer					= new System.Windows.Forms.Timer();
			this.initTimer.Interval			= 200;
			this.initTimer.Tick				+= new System.EventHandler(this.initTimer_Tick);
			this.initTimer.Start();

			this.updateTimer				= new System.Windows.Forms.Timer();
			this.updateTimer.Interval		= 50;
			this.updateTimer.Tick			+= new System.EventHandler(this.updateTimer_Tick);
			

			this.updateWaitTimer			= new System.Windows.Forms.Timer();
			this.updateWaitTimer.Interval	= 100;
			this.updateWaitTimer.Tick		+= new System.EventHandler(this.updateWaitTimer_Tick);
		}

        
        /// <summary>
        /// Applies the attach flags and stored bounds in editorOptions to every window; menu
        /// commands change the options and call this to make them take effect. A detached objects
        /// or properties window gets its stored bounds, while a docked one takes only the stored
        /// width. The render view gets the stored client size and position either way, as an MDI
        /// child or as a top-level window.
        /// </summary>
        public void UpdateWindowsLayout()
        {
            if (this.editorOptions.m_AttachObjectsWindow)
            {
                AttachObjectsWindow(true);

                this.ObjectsPanel.Width = editorOptions.m_ObjectsWindowWidth;
            }
            else
            {
                AttachObjectsWindow(false);
                objectsWindow.Bounds = new Rectangle(editorOptions.m_ObjectsWindowLeft, editorOptions.m_ObjectsWindowTop, editorOptions.m_ObjectsWindowWidth, editorOptions.m_ObjectsWindowHeight);
            }

            if (editorOptions.m_AttachPropertiesWindow == true)
            {
                AttachPropertiesWindow(true);
            }
            else
            {
                AttachPropertiesWindow(false);
                propertyWindow.Bounds = new Rectangle(editorOptions.m_PropertiesWindowLeft, editorOptions.m_PropertiesWindowTop, editorOptions.m_PropertiesWindowWidth, editorOptions.m_PropertiesWindowHeight);

                this.propertyGrid.Left = 0;
            }

            if (editorOptions.m_AttachRenderWindow == true)
            {
                renderView.MdiParent = this;
                renderView.ClientSize = new System.Drawing.Size(editorOptions.m_RenderWindowWidth, editorOptions.m_RenderWindowHeight);
                renderView.Left = editorOptions.m_RenderWindowLeft;
                renderView.Top = editorOptions.m_RenderWindowTop;
            }
            else
            {
                renderView.MdiParent = null;
                renderView.ClientSize = new System.Drawing.Size(editorOptions.m_RenderWindowWidth, editorOptions.m_RenderWindowHeight);
                renderView.Left = editorOptions.m_RenderWindowLeft;
                renderView.Top = editorOptions.m_RenderWindowTop;
            }

            this.Left = editorOptions.m_MainWindowLeft;
            this.Top = editorOptions.m_MainWindowTop;
            this.Width = editorOptions.m_MainWindowWidth;
            this.Height = editorOptions.m_MainWindowHeight;
            if (editorOptions.m_FullScreenWindow == true)
            {
                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
            }

            this.Focus();

            this.propertyWindow.SetEditorOptions(this.editorOptions);
            this.objectsWindow.SetEditorOptions(this.editorOptions);

            if (editorOptions.m_RenderWindowFullscreen == true)
            {
                renderView.WindowState = FormWindowState.Maximized;
            }
            else
            {
                renderView.WindowState = FormWindowState.Normal;
            }
        }


        /// <summary>
        /// Stopping first makes the pause single-shot; from here on updateTimer keeps polling.
        /// </summary>
        private void updateWaitTimer_Tick(object sender, System.EventArgs e)
		{
			updateWaitTimer.Stop();
			updateTimer.Start();
		}

		/// <summary>
		/// Moves the objects panel between its floating window and the docked ObjectsPanel. The
		/// panel is removed from both possible parents before it is added to one, so it ends up in
		/// exactly one. When docked, the emptied floating window is hidden and the splitter beside
		/// the panel is shown.
		/// </summary>
		public void AttachObjectsWindow(bool attach)
		{
			if(attach == true)
			{
				objectsWindow.Controls.Remove(objectsWindow.ObjectsWindowPanel);
				this.ObjectsPanel.Controls.Remove(objectsWindow.ObjectsWindowPanel);
				this.ObjectsPanel.Controls.Add(objectsWindow.ObjectsWindowPanel);
				this.ObjectsPanel.Width				= editorOptions.m_ObjectsWindowWidth;

				splitter1.Visible					= true;
				this.ObjectsPanel.Visible = true;
				objectsWindow.FormBorderStyle		= FormBorderStyle.SizableToolWindow;
				objectsWindow.Hide();
			}
			else
			{
				splitter1.Visible					= false;
				this.ObjectsPanel.Visible = false;
				objectsWindow.Controls.Remove(objectsWindow.ObjectsWindowPanel);
				this.ObjectsPanel.Controls.Remove(objectsWindow.ObjectsWindowPanel);
				objectsWindow.Controls.Add(objectsWindow.ObjectsWindowPanel);
				objectsWindow.FormBorderStyle		= FormBorderStyle.SizableToolWindow;
				objectsWindow.Show();
			}
		}

		/// <summary>
		/// Makes the same moves for the properties panel, between the property window and
		/// PropertiesPanelHost, with splitter2 beside it.
		/// </summary>
		public void AttachPropertiesWindow(bool attach)
		{
			if(attach == true)
			{
				propertyWindow.Controls.Remove(propertyWindow.PropertiesPanel);


				this.PropertiesPanelHost.Controls.Remove(propertyWindow.PropertiesPanel);
				this.PropertiesPanelHost.Controls.Add(propertyWindow.PropertiesPanel);
				this.PropertiesPanelHost.Width		= editorOptions.m_PropertiesWindowWidth;

				splitter2.Visible					= true;
				this.PropertiesPanelHost.Visible = true;
				propertyWindow.Hide();
			}
			else
			{
				splitter2.Visible					= false;
				this.PropertiesPanelHost.Visible = false;
				propertyWindow.Controls.Remove(propertyWindow.PropertiesPanel);
				this.PropertiesPanelHost.Controls.Remove(propertyWindow.PropertiesPanel);
				propertyWindow.Controls.Add(propertyWindow.PropertiesPanel);
				propertyWindow.Show();
			}
		}

        /// <summary>
        /// Returns the proxy registered for an engine object id, or null when objectTable has no
        /// entry for it.
        /// </summary>
        public ObjectProxy GetObject(String objectId)
		{
			if(!objectTable.ContainsKey(objectId))
				return null;
			return (ObjectProxy)objectTable[objectId];
		}

		/// <summary>
		/// Polls until the form first becomes visible; only then are the tool windows created and
		/// this timer stopped.
		/// </summary>
		private void loadedTimer_Tick(object sender, System.EventArgs e)
		{
			if(this.Visible == true)
			{
				CreateWindows();
				loadedTimer.Stop();
			}
		}

		/// <summary>
		/// Copies the current window state into editorOptions and writes it out with
		/// editorOptions.Save. The main window bounds are taken only when it is not maximized, so a
		/// maximized window keeps its earlier normal bounds and is restored maximized through
		/// m_FullScreenWindow.
		/// </summary>
		public void SaveWindowLayout()
		{
			if(dragView != null)
			{
				dragView.SaveWindowLayout(editorOptions);
				editorOptions.m_DragWindowVis					= dragView.Visible;
			}
			else
			{
				editorOptions.m_DragWindowVis					= false;
			}

			if(this.WindowState != FormWindowState.Maximized)
			{
				editorOptions.m_MainWindowLeft					= this.Left;
				editorOptions.m_MainWindowTop					= this.Top;
				editorOptions.m_MainWindowWidth					= this.Width;
				editorOptions.m_MainWindowHeight				= this.Height;
			}

			if(this.WindowState == FormWindowState.Maximized)
			{
				editorOptions.m_FullScreenWindow				= true;
			}
			else
			{
				editorOptions.m_FullScreenWindow				= false;
			}

			editorOptions.m_PropertyWindowSize					= this.propertyGrid.Width;
			editorOptions.m_RenderWindowWidth					= renderView.ClientSize.Width;
			editorOptions.m_RenderWindowHeight					= renderView.ClientSize.Height;
			editorOptions.m_RenderWindowLeft					= renderView.Left;
			editorOptions.m_RenderWindowTop						= renderView.Top;
			if(renderView.WindowState == FormWindowState.Maximized)
			{
				editorOptions.m_RenderWindowFullscreen			= true;
			}
			else
			{
				editorOptions.m_RenderWindowFullscreen			= false;
			}

			try
			{
				// Text that is not a base-10 integer is ignored and the stored size kept: "abc"
				// leaves m_GridSize unchanged, while "12" stores 12.
				editorOptions.m_GridSize	= Convert.ToInt32(Tool_GridSize.Text, 10);
			}
			catch
			{
			}
			editorOptions.m_GridSnapEnabled			= this.checkBox1.Checked;

			editorOptions.m_GridVisual				= this.ToolShowScreenBox.Checked;

			editorOptions.Save();

			// Open logic editors keep their layout in the engine's metadata, saved with the scene.
			for(int t = 0; t < m_LogicWindows.Count; t++)
			{
				((LogicEditor)m_LogicWindows[t]).SaveWindowState();
			}
		}




		/// <summary>
		/// Empties only the two trees; classTable, objectTable and EnumeratedTypes keep their
		/// entries until they are refilled.
		/// </summary>
		private void ClearAll()
		{
			this.ClassTree.Nodes.Clear();
            this.ObjectTree.Nodes.Clear();
		}

		/// <summary>
		/// Builds the class tree and classTable from the engine's class list, emitting a runtime
		/// type for each class and an enum for each custom type. Every call defines a new dynamic
		/// assembly with Run access. Such assemblies stay loaded, so each rebuild adds fresh types
		/// rather than changing earlier ones. It returns false when the engine reports no classes,
		/// leaving only the empty root node.
		/// </summary>
		private bool FillClassTree()
		{
			AppDomain domain				= Thread.GetDomain();
			AssemblyName assemblyname		= new AssemblyName();
			assemblyname.Name				= "ClassProxyAssembly";

			AssemblyBuilder assemblyBuilder	= domain.DefineDynamicAssembly(assemblyname, AssemblyBuilderAccess.Run);
			ModuleBuilder moduleBuilder		= assemblyBuilder.DefineDynamicModule("ClassProxyModule");

			// Load custom type enums
			String[] customTypes			= UIFramework.GetCustomTypes();

			if((customTypes != null) && (customTypes.Length > 0))
			{
				foreach(String customtype in customTypes)
				{

					if(customtype.Length >= 1)
					{
						// Add Enum type
						String enumName				= "enum_" + customtype;
						// Each custom type becomes a public int enum named enum_ followed by the
						// type name. Values are numbered by their position in the engine's list,
						// and empty names are skipped without renumbering: for {"Left", "",
						// "Right"} the enum gets Left = 0 and Right = 2.
						EnumBuilder eb				= moduleBuilder.DefineEnum(enumName, TypeAttributes.Public, typeof(int));
						
						String[] enumValues			= UIFramework.GetCustomTypeValues(customtype);
						if((enumValues != null) && (enumValues.Length > 0))
						{
							for(int i = 0; i < enumValues.Length; i++)
							{
								if(enumValues[i].Length > 0)
								{
									eb.DefineLiteral(enumValues[i], i);	
								}
							}
						}
						EnumeratedTypes[customtype]		= eb.CreateType();
					}
				}
			}


			// The root node is added on every call, so callers empty the tree first.
			TreeNode root					= this.ClassTree.Nodes.Add("Object Types");
			
				String[] classNames		= UIFramework.GetClassNames();
				if((classNames == null) || (classNames.Length < 1)) return false;

				foreach(String className in classNames)
				{
					if((className == null) || (className.Length < 1)) continue;
						
		


					// Classes are grouped under one node per category. The node is found by its
					// text among the root's children and created on first use; an empty category
					// puts the class directly under the root.
					String category		= UIFramework.GetClassCategory(className);

					TreeNodeCollection nodes = root.Nodes;
					if(category.Length > 0)
					{
						TreeNode categoryNode = null;
						foreach(TreeNode node in nodes)
						{
							if(node.Text == category)
							{
								categoryNode = node;
								break;
							}
						}
						if(categoryNode == null) categoryNode = nodes.Add(category);

						nodes = categoryNode.Nodes;
					}

					TreeNode child	= nodes.Add(className);
						
						
					//
					// Setup class type
					//

					ClassProxy classProxy	= new ClassProxy(moduleBuilder, className);
						
					// Setup class properties
					String[] classProperties = UIFramework.GetClassPropertyNames(className);
					if((classProperties != null) && (classProperties.Length > 0))
					{
						foreach(String propertyName in classProperties)
						{
							if((propertyName == null) || (propertyName.Length < 1)) continue;
						
							String propertyType			= UIFramework.GetClassPropertyType(className, propertyName);
							// The engine's type name is read as a System type and resolved
							// ignoring case, without throwing. "int32" gives System.Int32, while a
							// name with no System counterpart, such as "int", yields null, and the
							// property is then left out of the proxy.
							propertyType				= "System." + propertyType;

							Type t						= Type.GetType(propertyType, false, true);

							if(t != null)
							{
								String desc				= UIFramework.GetObjectPropertyDescription(className, propertyName);
								
								String customType		= UIFramework.GetObjectPropertyCustomType(className, propertyName);
								// A property with a known custom type uses the emitted enum
								// instead, so the grid offers the engine's value names for it.
								if((customType.Length > 0) && (EnumeratedTypes.ContainsKey(customType)))
								{
									t = (Type)EnumeratedTypes[customType];
								}
							

								String cat				= UIFramework.GetObjectPropertyCategory(className, propertyName);
								classProxy.AddProperty(propertyName, t, cat, desc);
							}
						}
					}
					// All properties are added before Create, and the tree node is tagged with the
					// class object only afterwards.
					classProxy.Create();

					// Link them
					child.Tag							= classProxy.GetClassObject();
					classTable[className]				= classProxy;

				}



				root.Expand();
			return true;
		}

		/// <summary>
		/// Adds one node per id under nodeList, named by the engine, and recurses into each
		/// object's children. Empty ids, ids without a class, and classes missing from classTable
		/// are skipped together with their whole subtree. Each new proxy is registered in
		/// objectTable under its id.
		/// </summary>
		private void FillObjectTree(TreeNodeCollection nodeList, String[] objectList)
		{
			if((objectList == null) || (objectList.Length < 1)) return;

			foreach(String Id in objectList)
			{
				if((Id == null) || (Id.Length < 1)) continue;

				String className								= UIFramework.GetObjectClassName(Id);
				if(className == null) continue;

				ClassProxy classproxy							= (ClassProxy)classTable[className];
				if(classproxy == null) continue;

				TreeNode newtreenode							= nodeList.Add(UIFramework.GetObjectName(Id));

				ObjectProxy proxy								= classproxy.CreateObject();
				proxy.objectId									= Id;
				objectTable[proxy.objectId]						= proxy;
				newtreenode.Tag									= proxy;

				objectCount++;

				String[] children								= UIFramework.GetObjectChildren(Id);
				if(children != null)
				{
					FillObjectTree(newtreenode.Nodes, children);
				}
			}
		}

		/// <summary>
		/// Imports into the engine under ParentId, then rebuilds both trees from scratch. When
		/// FillClassTree finds no classes, the object tree stays empty.
		/// </summary>
		private void ImportObjectsFromFile(String Path, String ParentId)
		{
			UIFramework.ImportObjectsFromFile(Path, ParentId);

			ClearAll();

			if(FillClassTree())
			{
				FillObjectTree(ObjectTree.Nodes, UIFramework.GetRootObjectIds());
			}
		}




		private void BrowseForImportObjects(object sender, System.EventArgs e)
		{
			if(openFileDialog1.ShowDialog() != DialogResult.OK) return;

			openFileDialog1.Filter = "All files (*.*)|*.*";

			String filename = openFileDialog1.FileName;
			if(filename.Length > 0)
			{
				ImportObjectsFromFile(filename, "");
			}
		}

		/// <summary>
		/// Asks for the image XML file and then for the folder holding its images, starting the
		/// folder browser in the XML file's own folder. Both must pass CheckDirectory. The folder
		/// is passed to the engine with a trailing separator, and the class definitions are rebuilt
		/// afterwards, as after every import command here.
		/// </summary>
		private void BrowseForImportImageSheet(object sender, System.EventArgs e)
		{
			openFileDialog1.Title			= "Select Image XML data file";
			openFileDialog1.InitialDirectory= UIFramework.GetWorkingPath();
			openFileDialog1.Filter			= "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			if(openFileDialog1.ShowDialog() != DialogResult.OK) return;

			String filename = openFileDialog1.FileName;
			if((filename.Length > 0) && (CheckDirectory(filename) == true))
			{
				folderBrowserDialog1.SelectedPath		= filename.Substring(0, filename.LastIndexOf(Path.DirectorySeparatorChar));

				folderBrowserDialog1.ShowNewFolderButton = false;
				folderBrowserDialog1.Description		= "Select image path";
				if(folderBrowserDialog1.ShowDialog() != DialogResult.OK) return;
				String path								= folderBrowserDialog1.SelectedPath;

				if((path.Length > 0) && (CheckDirectory(path) == true))
				{
					UIFramework.LoadImageData(filename, path + Path.DirectorySeparatorChar);
					this.RebuildClassDefinitions();
				}
			}
		}

		/// <summary>
		/// Imports a single image file with an empty folder argument, then rebuilds the class
		/// definitions.
		/// </summary>
		private void BrowseForImportImage(object sender, System.EventArgs e)
		{
			openFileDialog1.Title			= "Select Image file";
			openFileDialog1.InitialDirectory= UIFramework.GetWorkingPath();
			openFileDialog1.Filter			= "(*.png)|*.png|(*.jpg)|*.jpg|All files (*.*)|*.*";
			if(openFileDialog1.ShowDialog() != DialogResult.OK) return;

			String filename = openFileDialog1.FileName;
			if((filename.Length > 0) && (CheckDirectory(filename) == true))
			{
				UIFramework.LoadImageData(filename, "");

				this.RebuildClassDefinitions();
			}
		}


        public void ShowSave()
        {
            saveLayout(null, null);
        }

		/// <summary>
		/// Save As. Polling is locked and the window layout saved before the dialog opens. A
		/// cancelled dialog gives an empty name and falls through to unlock, and an existing
		/// read-only file is refused. Otherwise the path is stored and SaveTimer armed, and the
		/// method returns with m_Locked still set; SaveTimer_Tick writes the file and unlocks. The
		/// unsaved flag is cleared here, before the write has happened.
		/// </summary>
		private void saveLayout(object sender, System.EventArgs e)
		{
			m_Locked = true;
			SaveWindowLayout();

			SaveFileDialog saveFileDialog1 = new SaveFileDialog();

			saveFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			saveFileDialog1.FilterIndex = 1 ;
			saveFileDialog1.Title = "Save";
			saveFileDialog1.FileName = m_SaveFile;
			saveFileDialog1.RestoreDirectory = true ;


			DialogResult result				= saveFileDialog1.ShowDialog();

			if(result == DialogResult.Cancel)
			{
				saveFileDialog1.FileName	= "";
			}
			String filename = saveFileDialog1.FileName;


			if(filename.Length > 0)
			{
				FileInfo fi				= new FileInfo(filename);
				if(fi.Exists && ((fi.Attributes & FileAttributes.ReadOnly) != 0))
				{
					MessageBox.Show(this, "The file you are trying to save to is read only. FILE NOT SAVED!");
				}
				else
				{
					SetWaitFormVisible(true);

					m_SavePath				= filename;
					m_SaveFile				= filename;

					SaveTimer.Enabled		= true;
					m_AskForConfirmSaveAtEnd = false;
					return;
				}
			}
			SetWaitFormVisible(false);
			m_Locked = false;
		}
        public void ShowLoad()
        {
            loadLayout(null, null);
        }

        /// <summary>
        /// LoadLevel unlocks when it ends. m_LoadingFile is set after it, also after a cancel, so
        /// the next RefreshSelection deselects instead of showing the engine's selection.
        /// </summary>
        private void loadLayout(object sender, System.EventArgs e)
		{
			m_Locked = true;
			openFileDialog1.Title = "Load";
			openFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			openFileDialog1.FileName = "";
			DialogResult result = openFileDialog1.ShowDialog();

			if(result == DialogResult.Cancel)
			{
				openFileDialog1.FileName = "";
			}
			String filename = openFileDialog1.FileName;
			LoadLevel(filename);
			m_LoadingFile = true;
			m_Locked = false;
			
		}

		/// <summary>
		/// Clears the tree's selection and removes from the engine's selection each id the engine
		/// reports as selected; a null list means nothing is selected.
		/// </summary>
		private void DeselectAllObjects()
		{
			ObjectTree.ClearSelNodes();
			String[] selObj					= UIFramework.GetSelectedObjects();

			if(selObj == null) return;

			ObjectTree.BeginUpdate();
			foreach(String Id in selObj)
			{
				UIFramework.RemoveObjectFromSelection(Id);
			}
			ObjectTree.EndUpdate();
		}
		/// <summary>
		/// With an empty path it only unlocks and hides the wait form. When a file is already open,
		/// the new path goes into m_FileToLoadNext and the form closes, so Main starts a new editor
		/// process on it after MainForm_Closing has offered to save. Otherwise the engine and both
		/// trees are reset before the load. On success the path becomes the save file, the trees
		/// and layout are rebuilt, and both Load menu items are hidden. A failed load leaves the
		/// trees empty.
		/// </summary>
		private void LoadLevel(String path)
		{
			m_Locked = true;

			if(path.Length > 0)
			{
				if(m_SaveFile != "")
				{
					m_FileToLoadNext = path;
					this.Close();
					return;
				}
				else
				{
					SetWaitFormVisible(true);

					UIFramework.Reset();
					ClassTree.ClearSelNodes();
					ClassTree.Nodes.Clear();
					ObjectTree.ClearSelNodes();
					ObjectTree.Nodes.Clear();

					// Clear type stuff
					this.EnumeratedTypes.Clear();

					if(UIFramework.LoadEditorFile(path) == true)
					{
						if(m_SaveFile == "")
						{
							m_SaveFile = path;
						}
						this.FillClassTree();
						this.FillObjectTree(ObjectTree.Nodes, UIFramework.GetRootObjectIds());
						LoadWindowLayout();
						this.Text = "UIEditor - " + path;

						menuItem9.Visible				= false;
						menuItem7.Visible				= false;
						m_AskForConfirmSaveAtEnd		= false;
					}
				}
			}
			SetWaitFormVisible(false);
			m_Locked	= false;
		}

		/// <summary>
		/// Imports every image in a chosen folder inside the working path. The folder itself is
		/// passed as the source, with an empty second argument.
		/// </summary>
		private void BrowseForImportImages(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.ShowNewFolderButton	= false;
			folderBrowserDialog1.SelectedPath			= UIFramework.GetWorkingPath();
			folderBrowserDialog1.Description			= "Select image path";
			if(folderBrowserDialog1.ShowDialog() != DialogResult.OK) return;
			String path									= folderBrowserDialog1.SelectedPath;

			if((path.Length > 0) && (CheckDirectory(path) == true))
			{
				UIFramework.LoadImageData(path, "");
				this.RebuildClassDefinitions();
			}
		}

		/// <summary>
		/// The font's name is the chosen file's name up to its first dot: for a file big.title.xml
		/// the engine receives big, the full XML path, and the image folder with a trailing
		/// separator.
		/// </summary>
		private void BrowseForImportFont(object sender, System.EventArgs e)
		{
			openFileDialog1.Title			= "Select Font XML data file";
			openFileDialog1.InitialDirectory= UIFramework.GetWorkingPath();
			openFileDialog1.Filter			= "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			if(openFileDialog1.ShowDialog() != DialogResult.OK) return;

			String filename = openFileDialog1.FileName;
			if((filename.Length > 0) && (CheckDirectory(filename) == true))
			{
				folderBrowserDialog1.SelectedPath		= filename.Substring(0, filename.LastIndexOf(Path.DirectorySeparatorChar));

				folderBrowserDialog1.ShowNewFolderButton = false;
				folderBrowserDialog1.Description		= "Select image path";
				if(folderBrowserDialog1.ShowDialog() != DialogResult.OK) return;
				String path								= folderBrowserDialog1.SelectedPath;

				if((path.Length > 0) && (CheckDirectory(path) == true))
				{
					String fileonly			= filename.Substring(filename.LastIndexOf(Path.DirectorySeparatorChar) + 1);
					fileonly				= fileonly.Substring(0, fileonly.IndexOf('.'));

					UIFramework.LoadFontData(fileonly, filename, path + Path.DirectorySeparatorChar);
					this.RebuildClassDefinitions();
				}
			}
		}

		/// <summary>
		/// Searches depth-first for the node whose proxy has the given id. Nodes without a tag are
		/// skipped along with their subtrees, and null is returned when nothing matches.
		/// </summary>
		private TreeNode GetNodeById(TreeNodeCollection Nodes, String Id)
		{
			foreach(TreeNode N in Nodes)
			{
				if(N.Tag != null)
				{
					ObjectProxy proxy		= (ObjectProxy)N.Tag;
					if(proxy.objectId == Id)
					{
						return N;
					}
					else
					{
						TreeNode NewNode	= GetNodeById(N.Nodes, Id);
						if(NewNode != null && NewNode.Tag != null)
						{
							proxy			= (ObjectProxy)NewNode.Tag;
							if(proxy.objectId == Id)
							{
								return NewNode;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reloads every property of each grid-selected object from the engine into its proxy,
		/// skipping class nodes, whose id is empty. The class label lists each class once, with a
		/// trailing separator: two Button objects and one Label give "Button, Label, ". The label
		/// keeps its old text when nothing is selected.
		/// </summary>
		private void RefreshSelectedObjectProperties()
		{

			String classname = "";
			String Classes = "";
			int numSelObj	= this.propertyGrid.SelectedObjects.Length;
			foreach(ObjectProxy proxy in this.propertyGrid.SelectedObjects)
			{
				String Id					= proxy.objectId;
				if(Id.Length < 1) continue;

				classname					= proxy.classProxy.GetName();
				if(Classes.IndexOf(classname + ", ") < 0) Classes = Classes + classname + ", ";
				String[] classProperties	= UIFramework.GetClassPropertyNames(classname);
				
				if(classProperties != null)
				{
					foreach(String name in classProperties)
					{
						if(name == null || name.Length < 1) continue;

						proxy.SetProperty(name, UIFramework.GetObjectPropertyValue(Id, name));
					}
				}
			}

			if((numSelObj > 0) && (Classes.Length > 0)) this.propertyWindow.ObjectClassName.Text = Classes;
			// The grid shows the values it read before unless it is told to read them again.
			this.propertyGrid.Refresh();
		}
		
		/// <summary>
		/// Mirrors the engine's selection into the object tree and the grid. Ids the tree does not
		/// contain are left out, so the array sized to the engine's count is copied into one of the
		/// exact length before the grid gets it. The grid's Tag gets the same array, because
		/// ObjectPropertyChanged reads the selection from there.
		/// </summary>
		private void RefreshSelection()
		{
			if(m_LoadingFile == true)
			{
				m_LoadingFile = false;
				DeselectAllObjects();
				return;
			}

			ObjectTree.ClearSelNodes();
			String[] selObj = UIFramework.GetSelectedObjects();

			if(selObj == null)
			{
				propertyGrid.SelectedObject = null;
				return;
			}

			ObjectProxy[] Proxy = new ObjectProxy[selObj.Length];

			ObjectTree.BeginUpdate();
			int i = 0;
			foreach(String Id in selObj)
			{
				// While locked, the object is dropped from the engine's selection instead of being
				// shown.
				if(m_Locked == true)
				{
					UIFramework.RemoveObjectFromSelection(Id);
				}
				else
				{
					TreeNode N = GetNodeById(ObjectTree.Nodes, Id);
					if((N != null) && (N.Tag != null))
					{
						ObjectTree.SelectNode(N, false);
						ObjectProxy proxy = (ObjectProxy)N.Tag;
						Proxy[i++] = proxy;
					}
				}
			}
			ObjectTree.EndUpdate();

			ObjectProxy[] selProxy = new ObjectProxy[i];

			for(int j = 0; j < i; j++)
			{
				selProxy[j] = Proxy[j];
			}
			propertyGrid.SelectedObjects	= selProxy;
			propertyGrid.Tag				= selProxy;

			RefreshSelectedObjectProperties();

			// A selection change while unlocked counts as an unsaved change. The ancestors of each
			// selected node are expanded so that the node can be seen.
			if(m_Locked == false)
			{
				m_AskForConfirmSaveAtEnd		= true;
	
				// Force visible any object selected in the tree
				foreach(String Id in selObj)
				{
					TreeNode N = GetNodeById(ObjectTree.Nodes, Id);
					if((N != null) && (N.Tag != null))
					{
						TreeNode cur = N.Parent;
						while(cur != null)
						{
							cur.Expand();
							cur = cur.Parent;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Works from tree to engine: the engine's selection is replaced by the tree's selected
		/// nodes. A click on a node without a proxy, the root or a category, empties the grid.
		/// Class nodes load the class defaults and object nodes their current values before all the
		/// proxies go to the grid and its Tag.
		/// </summary>
		private void ObjectNodeSelected(object sender, TreeViewEventArgs e)
		{
			UIFramework.ClearSelection();
			if(e.Node.Tag == null)
			{
				propertyGrid.SelectedObject = null;
				propertyGrid.Tag			= null;
				return;
			}

			MWControlSuite.MWTreeView TreeList	= (MWControlSuite.MWTreeView)sender;
			ObjectProxy[] Proxy					= new ObjectProxy[TreeList.SelNodes.Count];

			int i								= 0;
			foreach(MWControlSuite.MWTreeNodeWrapper selNode in TreeList.SelNodes.Values)
			{
				ObjectProxy ThisProxy           = (ObjectProxy)selNode.Node.Tag;
				String Id						= ThisProxy.objectId;
				String classname				= ThisProxy.classProxy.GetName();
				this.propertyWindow.ObjectClassName.Text = classname;
				String[] classProperties		= UIFramework.GetClassPropertyNames(classname);

				if(classProperties != null)
				{
					foreach(String name in classProperties)
					{
						if(name == null || name.Length < 1) continue;
						if(Id == "")
						{
							ThisProxy.SetProperty(name, UIFramework.GetPropertyDefaultValue(classname, name));
						}
						else
						{
						
							ThisProxy.SetProperty(name, UIFramework.GetObjectPropertyValue(Id, name));
						}
					}
				}
				
				Proxy[i++] = ThisProxy;
				UIFramework.AddObjectToSelection(Id);
			}

			propertyGrid.SelectedObjects	= Proxy;
			propertyGrid.Tag				= Proxy;

			RefreshSelectedObjectProperties();
		}

		/// <summary>
		/// Searches depth-first like GetNodeById but casts every node's tag, which fits the object
		/// tree, where every node is created with a proxy; ObjectState.Revert uses it there.
		/// </summary>
		private TreeNode FindTreeNode(string objectId, TreeNodeCollection nodes)
		{
			foreach(TreeNode node in nodes)
			{
				if(((ObjectProxy)node.Tag).objectId == objectId)
				{
					return node;
				}
				TreeNode children = FindTreeNode(objectId, node.Nodes);
				if(children != null)
				{
					return children;
				}
			}
			return null;
		}


		/// <summary>
		/// Each entry on both stacks is an ArrayList of ObjectState, one per object touched by a
		/// single action. Pushing a new action clears the redo stack.
		/// </summary>
		private Stack m_UndoStack = new Stack();
		private Stack m_RedoStack = new Stack();

		/// <summary>
		/// Records each selected node, with its name, parent and whole subtree, before
		/// DeleteSelectedObjectsInTree removes them, so a single undo recreates the whole set.
		/// </summary>
		public void SaveSelectedObjectsBeforeDelete()
		{
			ArrayList stackItem = new ArrayList();
			foreach(MWControlSuite.MWTreeNodeWrapper selNode in this.ObjectTree.SelNodes.Values)
			{
				TreeNode node = selNode.Node;

				ObjectProxy obj = (ObjectProxy)node.Tag;
				if(obj != null)
				{
					stackItem.Add(new ObjectState(obj, node));
				}
			}
			m_UndoStack.Push(stackItem);
			m_RedoStack.Clear();
			RefreshUndoButtons();
		}

		/// <summary>
		/// Pushes a snapshot of every grid-selected proxy's current values as one undo entry.
		/// </summary>
		public void PushSelectedObjectState()
		{
			ArrayList stackItem = new ArrayList();
			foreach(ObjectProxy obj in propertyGrid.SelectedObjects)
			{
				stackItem.Add(new ObjectState(obj));
			}
			m_UndoStack.Push(stackItem);
			m_RedoStack.Clear();
			RefreshUndoButtons();
		}

		/// <summary>
		/// Deletes each selected node's object in the engine and drops its proxy from objectTable
		/// and its node from the tree. It then clears both selections and has the logic editors
		/// redraw.
		/// </summary>
		public void DeleteSelectedObjectsInTree()
		{
			foreach(MWControlSuite.MWTreeNodeWrapper selNode in this.ObjectTree.SelNodes.Values)
			{
				TreeNode node = selNode.Node;
				ObjectProxy obj = (ObjectProxy)node.Tag;
				if(obj != null)
				{
					UIFramework.DeleteObject(obj.objectId);
					objectTable.Remove(obj.objectId);
					selNode.Node.Remove();
				}
			}
			this.ObjectTree.SelNodes.Clear();
			UIFramework.ClearSelection();
			RefreshWindows();
			ObjectTree.Refresh();
		}

		/// <summary>
		/// Applies one grid edit to every selected object and records one undo entry for it.
		/// Editing Width with three objects selected pushes one entry of three states, each holding
		/// that object's previous Width. A class node, with an empty id, changes the class default
		/// instead of an object value.
		/// </summary>
		private void ObjectPropertyChanged(object s, PropertyValueChangedEventArgs e)
		{
			m_AskForConfirmSaveAtEnd	= true;
			String fieldName			= e.ChangedItem.Label;
			String newValue				= e.ChangedItem.Value.ToString();
			ObjectProxy[] selection		= (ObjectProxy[])this.propertyGrid.Tag;
			if((selection == null) || (selection.Length < 1)) return;

			ArrayList stackItem = new ArrayList();

			foreach(ObjectProxy obj in selection)
			{
				String id		= obj.objectId;
				String classname= obj.classProxy.GetName();
				// The value before the edit is read from the engine, which has not been sent the
				// edit yet: Mono's PropertyGrid passes the new value as e.OldValue.
				String oldValue	= (id == "") ? UIFramework.GetPropertyDefaultValue(classname, fieldName) : UIFramework.GetObjectPropertyValue(id, fieldName);
				stackItem.Add(new ObjectState(obj, fieldName, oldValue));

				if(id == "")
				{
					UIFramework.SetPropertyDefaultValue(classname, fieldName, newValue);
				}
				else
				{

					UIFramework.SetObjectPropertyValue(id, fieldName, newValue);
				}
			}
			m_UndoStack.Push(stackItem);
			m_RedoStack.Clear();
			RefreshUndoButtons();
		}

		/// <summary>
		/// Pops the newest entry and reverts each of its states. Before each revert, the live
		/// object's current values are captured into a redo entry. A deleted object's state has no
		/// live proxy yet, so undoing a deletion adds nothing to redo, and an entry that only
		/// recreated objects cannot be redone.
		/// </summary>
		private void undoButton_Click(object sender, System.EventArgs e)
		{
			if(m_UndoStack.Count < 1) return;
			ArrayList stackItem = (ArrayList)m_UndoStack.Pop();
			ArrayList revertStackItem = new ArrayList();
			foreach(ObjectState state in stackItem)
			{
				if(state.GetCurrentState() != null)
				{
					revertStackItem.Add(new ObjectState(state.GetCurrentState()));
				}
				state.Revert(this, null, null);
			}
			if(revertStackItem.Count > 0)
			{
				m_RedoStack.Push(revertStackItem);
			}
			RefreshSelectedObjectProperties();
			RefreshUndoButtons();
		}

		/// <summary>
		/// Reverts the newest redo entry, first capturing each object's current values into the
		/// undo entry it pushes. Redo entries hold only states of live objects.
		/// </summary>
		private void redoButton_Click(object sender, System.EventArgs e)
		{
			if(m_RedoStack.Count < 1) return;
			ArrayList stackItem = (ArrayList)m_RedoStack.Pop();
			ArrayList revertStackItem = new ArrayList();
			foreach(ObjectState state in stackItem)
			{
				revertStackItem.Add(new ObjectState(state.GetCurrentState()));
				state.Revert(this, null, null);
			}
			m_UndoStack.Push(revertStackItem);
			RefreshSelectedObjectProperties();
			RefreshUndoButtons();
		}

		/// <summary>
		/// Empties both histories.
		/// </summary>
		private void clearButton_Click(object sender, System.EventArgs e)
		{
			m_UndoStack.Clear();
			m_RedoStack.Clear();
			RefreshUndoButtons();
		}

		/// <summary>
		/// Each button is enabled only while its stack has entries.
		/// </summary>
		private void RefreshUndoButtons()
		{
			this.undoButton.Enabled = (m_UndoStack.Count > 0);
			this.redoButton.Enabled = (m_RedoStack.Count > 0);
		}

		/// <summary>
		/// Drags the class node itself as a TreeNode with Copy; ObjectTreeDragDrop treats that
		/// format as a request to create an object of the class. The scene is marked unsaved as
		/// soon as the drag starts, whether or not it ends in a drop.
		/// </summary>
		private void ClassTreeItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			m_AskForConfirmSaveAtEnd	= true;
			TreeNode node				= (TreeNode)e.Item;
			DoDragDrop(node, DragDropEffects.Copy);
		}

		/// <summary>
		/// DoubleClick gives no position, so the node is taken from under the cursor. Only a class
		/// node, whose proxy has an empty id, creates an object. The engine creates it with no
		/// parent, it gets a root node in the object tree, and its values are read back into the
		/// new proxy. An empty id from the engine is reported as the single-instance refusal.
		/// </summary>
		private void ClassTreeItemDoubleClick(object sender, System.EventArgs e)
		{
			Point point						= Cursor.Position;
			TreeNode N						= ClassTree.GetNodeAt(ClassTree.PointToClient(point));
			if(N == null) return;

			ObjectProxy proxy = (ObjectProxy)N.Tag;
			if(proxy == null) return;

			String Id = proxy.objectId;
			if(Id == "")
			{
				String ClassName = proxy.classProxy.GetName();
				Id				= UIFramework.CreateObject(ClassName, "");
				if((Id == null) || (Id == ""))
				{
					MessageBox.Show("The object you are creating allows only one instance. Object not created.", "Error", MessageBoxButtons.OK);
					return;
				}
				m_AskForConfirmSaveAtEnd	= true;

				proxy						= proxy.classProxy.CreateObject();
				proxy.objectId				= Id;
				objectTable[proxy.objectId] = proxy;
				TreeNode newtreenode		= ObjectTree.Nodes.Add(UIFramework.GetObjectName(Id));
				newtreenode.Tag				= proxy;

				String[] classProperties	= UIFramework.GetClassPropertyNames(ClassName);
				if(classProperties != null)
				{
					foreach(String name in classProperties)
					{
						if(name == null || name.Length < 1) continue;
						
						proxy.SetProperty(name, UIFramework.GetObjectPropertyValue(Id, name));
					}
				}
			}
		}

		/// <summary>
		/// When the dragged node is one of the selected nodes, the whole selection is dragged;
		/// otherwise only that node is. The nodes travel as an ArrayList, the format DragOver and
		/// DragDrop look for.
		/// </summary>
		private void ObjectTreeItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			TreeNode node			= (TreeNode)e.Item;
			ArrayList selection		= new ArrayList();
			bool multiSel			= false;
			foreach(MWControlSuite.MWTreeNodeWrapper selNode in ObjectTree.SelNodes.Values)
			{
				if(selNode.Node == node)
				{
					multiSel = true;
					break;
				}
			}
			if(multiSel)
			{
				foreach(MWControlSuite.MWTreeNodeWrapper selNode in ObjectTree.SelNodes.Values)
				{
					selection.Add(selNode.Node);
				}
			}
			else
			{
				selection.Add(node);
			}

			DoDragDrop(selection, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
		}

		/// <summary>
		/// Allows whatever the source allows, except that a list of object nodes may not be dropped
		/// onto one of its own nodes or onto a descendant of one, which would make a node its own
		/// ancestor. A class node drag, or a drop over empty space, is always allowed. The format
		/// names are the full type names under which the dragged objects are stored in the data
		/// object.
		/// </summary>
		private void ObjectTreeDragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect			= e.AllowedEffect;
			String[] formats	= e.Data.GetFormats();

			foreach(String format in formats)
			{
				if(format == "System.Windows.Forms.TreeNode")
				{
					break;
				}
				else if(format == "System.Collections.ArrayList")
				{
					TreeNode node	= ObjectTree.GetNodeAt(ObjectTree.PointToClient(new Point(e.X, e.Y)));
					if(node == null)
					{
						break;
					}

					ArrayList data	= (ArrayList)e.Data.GetData("System.Collections.ArrayList");
					foreach(TreeNode child in data)
					{
						if(child == node)
						{
							e.Effect = DragDropEffects.None;
							break;
						}
						if(IsChildOf(child.Nodes, node))
						{
							e.Effect = DragDropEffects.None;
							break;
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Returns true when Node appears anywhere below NodeList, checking each level and then
		/// recursing into every child.
		/// </summary>
		private bool IsChildOf(TreeNodeCollection NodeList, TreeNode Node)
		{
			if(NodeList.Contains(Node))
			{
				return true;
			}
			foreach(TreeNode child in NodeList)
			{
				if(IsChildOf(child.Nodes, Node))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opens the editor the engine names for the object's class: "Logic" opens a logic editor
		/// for the object id and "Timeline" a timeline editor. Any other editor type does nothing.
		/// </summary>
		private void ObjectTree_DoubleClick(object sender, System.EventArgs e)
		{
			TreeView treeView				= (TreeView)sender;
			Point point						= Cursor.Position;
			Point ptClient					= treeView.PointToClient(point);
			TreeNode node					= treeView.GetNodeAt(ptClient);
			if(node == null) return;
			
			ObjectProxy proxy				= (ObjectProxy)node.Tag;
			if(proxy == null) return;

			String editorType				= UIFramework.GetEditorType(UIFramework.GetObjectClassName(proxy.objectId));
			if(editorType == "Logic")
			{
				this.GetLogicEditor(proxy.objectId).Show();
				this.GetLogicEditor(proxy.objectId).Focus();
			}
			else if(editorType == "Timeline")
			{
				ShowTimelineEditor(proxy);
			}
		}

		/// <summary>
		/// The drop target is the node under the cursor; with none, it is the tree's root, and the
		/// parent id stays empty. A class node creates a new object of that class under the target.
		/// A list of object nodes is copied when Ctrl is held at the moment of the drop and moved
		/// otherwise.
		/// </summary>
		private void ObjectTreeDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(e.Effect == DragDropEffects.None)
			{
				return;
			}

			TreeNodeCollection targetNodeList	= ObjectTree.Nodes;
			TreeNode targetNode					= ObjectTree.GetNodeAt(ObjectTree.PointToClient(new Point(e.X, e.Y)));
			ObjectProxy proxy					= null;
			String objectId						= "";
			m_AskForConfirmSaveAtEnd			= true;

			if(targetNode != null)
			{
				proxy							= targetNode.Tag as ObjectProxy;
				if(proxy == null)
				{
					return;						// Do not allow root objects to be added
				}
				objectId						= proxy.objectId;
				targetNodeList					= targetNode.Nodes;
			}

			String[] formats					= e.Data.GetFormats();

			foreach(String format in formats)
			{
				if(format == "System.Windows.Forms.TreeNode")
				{
					TreeNode sourceNode			= (TreeNode)e.Data.GetData(format);
					if(sourceNode.Tag == null)
					{
						return;					// The root and category nodes hold no class
					}
					ClassProxy classProxy		= ((ObjectProxy)sourceNode.Tag).classProxy;
					CreateNewObject(classProxy.GetName(), "", objectId, targetNodeList);

					if(targetNode != null)
					{
						targetNode.Expand();
					}
					break;
				}
				else if(format == "System.Collections.ArrayList")
				{
					if((ModifierKeys & Keys.Control) == Keys.Control)
					{
						CopyObjects(e, targetNode, objectId, targetNodeList);
					}
					else
					{
						MoveObjects(e, targetNode, objectId, targetNodeList);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Clones each dragged object under the target. For an object target, every source is first
		/// checked with CanAddChildToObject, and one refusal cancels the whole copy before anything
		/// is created; a root target skips the check.
		/// </summary>
		private void CopyObjects(System.Windows.Forms.DragEventArgs e, TreeNode targetNode, String targetObjectId, TreeNodeCollection targetNodeList)
		{
			ArrayList sourceNodes			= (ArrayList)e.Data.GetData("System.Collections.ArrayList");
			m_AskForConfirmSaveAtEnd			= true;

			if(targetObjectId.Length > 0)		// Do not check when moving to root
			{
				foreach(TreeNode source in sourceNodes)
				{
					ObjectProxy objectProxy	= source.Tag as ObjectProxy;
					if(objectProxy == null) continue;

					String objectId			= objectProxy.objectId;
					if(!UIFramework.CanAddChildToObject(targetObjectId, objectId)) return;
				}
			}

			foreach(TreeNode source in sourceNodes)
			{
				String objectId				= ((ObjectProxy)source.Tag).objectId;
				CreateNewObject(UIFramework.GetObjectClassName(objectId), objectId, targetObjectId, targetNodeList);

				if(targetNode != null)
				{
					targetNode.Expand();
				}
			}
		}

		/// <summary>
		/// Checks every source against the target first, including the root target, and stops on
		/// any refusal. Each object is then detached from its engine parent if it has one, its node
		/// taken out of the tree, attached to the target object unless the target is the root, and
		/// the same node re-added under the target. A refusal from the engine ends the loop at that
		/// object; objects handled before it keep their new place.
		/// </summary>
		private void MoveObjects(System.Windows.Forms.DragEventArgs e, TreeNode targetNode, String targetObjectId, TreeNodeCollection targetNodeList)
		{
			ArrayList sourceNodes			= (ArrayList)e.Data.GetData("System.Collections.ArrayList");
			m_AskForConfirmSaveAtEnd	= true;

			foreach(TreeNode source in sourceNodes)
			{
				ObjectProxy objectProxy		= source.Tag as ObjectProxy;
				if(objectProxy == null) continue;

				String objectId				= objectProxy.objectId;
				if(!UIFramework.CanAddChildToObject(targetObjectId, objectId)) return;
			}

			foreach(TreeNode source in sourceNodes)
			{
				ObjectProxy objectProxy		= source.Tag as ObjectProxy;
				if(objectProxy == null) continue;

				String objectId				= objectProxy.objectId;
				String parentId				= UIFramework.GetObjectParent(objectId);

				if((e.Effect != DragDropEffects.None) && (parentId != null) && (parentId.Length > 0))
				{
					if(!UIFramework.RemoveObject(objectId, parentId)) return;
				}
				source.Remove();

				if((targetObjectId.Length > 0) && !UIFramework.AddObject(objectId, targetObjectId)) return;
				
				targetNodeList.Add(source);
			}

			if(targetNode != null)
			{
				targetNode.Expand();
			}
		}

		/// <summary>
		/// Creates an object of ClassName, or clones SourceObjectId when one is given, and attaches
		/// it to ParentObjectId when that is not empty. A node for it is added to NodeList with a
		/// proxy whose values are read from the engine. An empty id from the engine is reported as
		/// the single-instance refusal, and nothing is added.
		/// </summary>
		private void CreateNewObject(String ClassName, String SourceObjectId, String ParentObjectId, TreeNodeCollection NodeList)
		{
			m_AskForConfirmSaveAtEnd	= true;
			ClassProxy classProxy				= (ClassProxy)classTable[ClassName];

			String newObjectId					= SourceObjectId.Length > 0 ?
				UIFramework.CloneObject(SourceObjectId, "") :
				UIFramework.CreateObject(ClassName, "");
			if((newObjectId == null) || (newObjectId == ""))
			{
				MessageBox.Show("The object you are creating allows only one instance. Object not created.", "Error", MessageBoxButtons.OK);
				return;
			}

			if(ParentObjectId.Length > 0)
			{
				UIFramework.AddObject(newObjectId, ParentObjectId);
			}

			String name							= UIFramework.GetObjectName(newObjectId);
			ObjectProxy proxy					= classProxy.CreateObject();
			proxy.objectId						= newObjectId;
			objectTable[proxy.objectId]			= proxy;

			TreeNode newTreeNode				= NodeList.Add(name);
			newTreeNode.Tag						= proxy;
			
			String[] classProperties			= UIFramework.GetClassPropertyNames(ClassName);
			if(classProperties != null)
			{
				foreach(String propName in classProperties)
				{
					if(propName == null || propName.Length < 1) continue;
					
					proxy.SetProperty(propName, UIFramework.GetObjectPropertyValue(newObjectId, propName));
				}
			}
		}

        private void ToolShowScreenBox_CheckedChanged(object sender, System.EventArgs e)
		{
			SetGridSize();
		}

		/// <summary>
		/// Handles the editor shortcuts on key release and returns true when it used the key:
		/// Ctrl+L loads, Ctrl+Z undoes, Ctrl+Y redoes and Ctrl+S saves. Delete records the selected
		/// objects for undo and removes them, except when the grid size box or the properties panel
		/// has focus, where Delete edits text. Nothing is handled before Ready.
		/// </summary>
		public bool CheckKeysUp(KeyEventArgs e)
		{
			if(!Ready)
			{
				return false;
			}
			if((e.Modifiers & Keys.Control) == Keys.Control && e.KeyCode == Keys.L)
			{
                ShowLoad();
				return true;
			}
			else if((e.Modifiers & Keys.Control) == Keys.Control && e.KeyCode == Keys.Z)
			{
				undoButton_Click(null, e);
				return true;
			}
			else if((e.Modifiers & Keys.Control) == Keys.Control && e.KeyCode == Keys.Y)
			{
				redoButton_Click(null, e);
				return true;
			}
			else if((e.Modifiers & Keys.Control) == Keys.Control && e.KeyCode == Keys.S)
			{
                ShowSave();
				return true;
			}
			else if(e.KeyCode == Keys.Delete && !Tool_GridSize.Focused && !propertyWindow.PropertiesPanel.ContainsFocus)
			{
				if(this.ObjectTree.SelNodes.Count > 0)
				{
					SaveSelectedObjectsBeforeDelete();
				}
				DeleteSelectedObjectsInTree();
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// With KeyPreview set, key presses in the form's controls arrive here first and are passed
		/// on to the render view.
		/// </summary>
		public void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(renderView != null)
			{
				renderView.RenderView_KeyDown(sender, e);
			}
		}

		public void MainForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(CheckKeysUp(e))
			{
				// Handled keeps a shortcut seen here through KeyPreview from reaching the object
				// tree's own KeyUp handler, which would act on it a second time.
				e.Handled = true;
				return;
			}

			if(renderView != null)
			{
				renderView.RenderView_KeyUp(sender, e);
			}
		}

		/// <summary>
		/// The object tree can sit in a separate window, whose keys the main form's KeyPreview does
		/// not see, so this handler calls the form's handler directly, forcing Ready to true for
		/// the call and restoring it afterwards.
		/// </summary>
		private void ObjectTree_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			bool oldState = Ready;
			Ready = true;
			MainForm_KeyUp(sender, e);
			Ready = oldState;
		}

		private void ObjectTree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			bool oldState = Ready;
			Ready = true;
			MainForm_KeyDown(sender, e);
			Ready = oldState;
		}

		/// <summary>
		/// Clicking the grid size box empties it for typing; Tool_GridSize_Leave puts the stored
		/// value back if the text is left invalid.
		/// </summary>
		private void Tool_GridSize_Clear(object sender, System.EventArgs e)
		{
			Tool_GridSize.Text				= "";
		}

		/// <summary>
		/// Accepts the text only when it parses as a base-10 integer: "12" becomes the stored size,
		/// while "" or "abc" puts the previous size back in the box. The settings are sent again
		/// either way.
		/// </summary>
		private void Tool_GridSize_Leave(object sender, System.EventArgs e)
		{
			try
			{
				Convert.ToInt32(Tool_GridSize.Text, 10);
				editorOptions.m_GridSize	= Convert.ToInt32(Tool_GridSize.Text, 10);
			}
			catch
			{
				Tool_GridSize.Text				= "" + editorOptions.m_GridSize;
			}

			SetGridSize();
		}




		/// <summary>
		/// Sends the grid size text, the snap flag as "True" or "False" and the screen box flag as
		/// "1" or "0" to the engine. Before Ready the engine is not yet initialised, and nothing is
		/// sent.
		/// </summary>
		private void SetGridSize()
		{
			if(Ready)
			{
				UIFramework.SetEditorProperty("GridSize", "" + Tool_GridSize.Text);
				UIFramework.SetEditorProperty("snapPosEnabled", (this.checkBox1.Checked)?"True":"False");
				if(this.ToolShowScreenBox.Checked)
				{
					UIFramework.SetEditorProperty("ScreenVisible", "1");
				}
				else
				{
					UIFramework.SetEditorProperty("ScreenVisible", "0");
				}
			}
		}

		/// <summary>
		/// The hidden grid checkbox sends GridVisible directly, without the Ready check.
		/// </summary>
		private void Tool_GridEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			if(Tool_GridEnabled.Checked)
			{
				UIFramework.SetEditorProperty("GridVisible", "1");
			}
			else
			{
				UIFramework.SetEditorProperty("GridVisible", "0");
			}
		}

		/// <summary>
		/// Shrinks the toolbar strip to 32 pixels with the two tool groups docked left, then
		/// applies the stored layout. SetGridSize sends nothing yet because Ready is still false.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.EditorButtons.Height		= 32;
			this.UIEditor_Group0.Dock		= DockStyle.Left;
			this.UIEditor_Group0.Height		= 30;
			this.UIEditor_Group1.Dock		= DockStyle.Left;
			this.UIEditor_Group1.Height		= 30;
			this.LoadWindowLayout();
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			if(renderView.Visible)
			{
			}
		}

		/// <summary>
		/// Forgetting the closed window lets CreateDragWindow build a new one and makes
		/// SetToolWindowsVisible skip it.
		/// </summary>
		public void dragViewClose()
		{
			dragView						= null;
		}

		/// <summary>
		/// Each render size command also stores the size in editorOptions, because
		/// UpdateWindowsLayout sets the render view's client size from the options again.
		/// </summary>
		private void menuItem17_Click(object sender, System.EventArgs e)
		{
			renderView.ClientSize			= new Size(640, 480);
			editorOptions.m_RenderWindowWidth	=	640;
			editorOptions.m_RenderWindowHeight	=  480;
			this.UpdateWindowsLayout();

		}

		private void menuItem22_Click(object sender, System.EventArgs e)
		{
			renderView.ClientSize			= new Size(320, 240);
			editorOptions.m_RenderWindowWidth	=	320;
			editorOptions.m_RenderWindowHeight	=  240;
			this.UpdateWindowsLayout();
		}

		private void menuItem18_Click(object sender, System.EventArgs e)
		{
			renderView.ClientSize			= new Size(800, 600);
			editorOptions.m_RenderWindowWidth	=	800;
			editorOptions.m_RenderWindowHeight	=  600;
			this.UpdateWindowsLayout();
		}

		private void menuItem19_Click(object sender, System.EventArgs e)
		{
			renderView.ClientSize			= new Size(1024, 768);
			editorOptions.m_RenderWindowWidth	=	1024;
			editorOptions.m_RenderWindowHeight	=  768;
			this.UpdateWindowsLayout();
		}

		private void menuItem20_Click(object sender, System.EventArgs e)
		{
			renderView.ClientSize			= new Size(1280, 960);
			editorOptions.m_RenderWindowWidth	=	1280;
			editorOptions.m_RenderWindowHeight	=  960;
			this.UpdateWindowsLayout();
		}

		private void menuItem21_Click(object sender, System.EventArgs e)
		{
			renderView.ClientSize			= new Size(1600, 1200);
			editorOptions.m_RenderWindowWidth	=	1600;
			editorOptions.m_RenderWindowHeight	=  1200;
			this.UpdateWindowsLayout();
		}

		/// <summary>
		/// Keeps one timeline editor per object id, created on first use and reused after that.
		/// </summary>
		public void ShowTimelineEditor(ObjectProxy obj)
		{
			if(!m_TimelineWindows.Contains(obj.objectId))
			{
				m_TimelineWindows[obj.objectId]		= new TimelineEditor(this, obj);
			}

			TimelineEditor te						= (TimelineEditor)m_TimelineWindows[obj.objectId];

			te.Show();
			te.Focus();
		}

		/// <summary>
		/// Hides the editor and forgets it, so the next ShowTimelineEditor call for the object
		/// builds a new one.
		/// </summary>
		public void RemoveTimelineEditor(ObjectProxy obj)
		{
			if(m_TimelineWindows.Contains(obj.objectId))
			{
				TimelineEditor te					= (TimelineEditor)m_TimelineWindows[obj.objectId];
				te.Hide();
			}
            m_TimelineWindows.Remove(obj.objectId);
		}

		/// <summary>
		/// Finds an open logic editor by group id and focuses it. Otherwise it creates one, names
		/// it after the id and registers it without showing it, leaving that to the caller.
		/// </summary>
		public LogicEditor GetLogicEditor(String name)
		{
			for(int i = 0; i < m_LogicWindows.Count; i++)
			{
				if(((LogicEditor)m_LogicWindows[i]).m_GroupsID == name)
				{
					((LogicEditor)m_LogicWindows[i]).Focus();
					return (LogicEditor)m_LogicWindows[i];
				}
			}
	
			LogicEditor le						= new LogicEditor(this, name);
			le.Name								= name;
			m_LogicWindows.Add(le);
			return le;
		}
        /// <summary>
        /// Matches on the form's Name, which GetLogicEditor set to the same id, and removes only
        /// the first match.
        /// </summary>
        public void RemoveLogicEditor(String name)
        {
            for (int i = 0; i < m_LogicWindows.Count; i++)
            {
                if (((LogicEditor)m_LogicWindows[i]).Name == name)
                {
                    m_LogicWindows.RemoveAt(i);
                    return;
                }
            }

        }


		public void SetPropertyPanelEnabled(bool enabled)
		{
			this.EditorButtons.Focus();
		}

		/// <summary>
		/// Offers to save while there are unsaved changes. There is no cancel, so No closes without
		/// saving, and Yes runs Save As, which may queue the write. The window layout is saved on
		/// every close, including the close LoadLevel triggers to open another file.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(m_AskForConfirmSaveAtEnd == true)
			{
				DialogResult r = MessageBox.Show("Do you want to save Changes?", "Save Changes?", MessageBoxButtons.YesNo);
				if(r == DialogResult.Yes)
				{
					saveLayout(sender, e);
					// SaveTimer does not tick once the form has closed, so the save runs here.
					if(SaveTimer.Enabled) SaveTimer_Tick(sender, e);
				}
			}
			SaveWindowLayout();
		}

		/// <summary>
		/// The engine decides whether the rename is accepted. When it refuses, the edit is
		/// cancelled and the node keeps its old text; the logic editors are refreshed in both
		/// cases.
		/// </summary>
		private void ObjectTree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			ObjectProxy proxy				= (ObjectProxy)e.Node.Tag;
			String objectId					= proxy.objectId;

			if(!UIFramework.SetObjectName(objectId, e.Label))
			{
				e.CancelEdit				= true;
			}
			else
			{
				m_AskForConfirmSaveAtEnd	= true;
			}

			RefreshWindows();
		}
		private String m_LabelNameSelected = "";
		private void ObjectTree_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			m_LabelNameSelected				= e.Label;
		}


		/// <summary>
		/// Forces every open logic editor to redraw; renames and deletions call it.
		/// </summary>
		public void RefreshWindows()
		{
			for(int i = 0; i < m_LogicWindows.Count; i++)
			{
				((LogicEditor)m_LogicWindows[i]).RefreshHard();
			}
		}

		private void checkBox1_CheckStateChanged(object sender, System.EventArgs e)
		{
			SetGridSize();
		}

		/// <summary>
		/// Imports a custom object file from inside the working path, then rebuilds the class
		/// definitions.
		/// </summary>
		private void menuItem26_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.InitialDirectory	= UIFramework.GetWorkingPath();
			openFileDialog1.Filter				= "All files (*.*)|*.*|Model (*.mdl)|*.mdl|Animated Mesh (*.ams)|*.ams|Skinned Mesh (*.sms)|*.sms|Text File ( *.txt )|*.txt|Dat File ( *.dat )|*.dat|XML (*.xml)|*.xml|Scene(*scn)|*.scn";
			if(openFileDialog1.ShowDialog() != DialogResult.OK) return;

			String filename						= openFileDialog1.FileName;
			if((filename.Length > 0) && (CheckDirectory(filename) == true))
			{
				UIFramework.LoadCustomObject(filename);
				this.RebuildClassDefinitions();
			}
		}

		/// <summary>
		/// Imports a sound file from inside the working path, then rebuilds the class definitions.
		/// </summary>
		private void menuItem28_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.Filter				= "Wave (*.wav)|*.wav|Ogg (*.ogg)|*.ogg|Midi (*.mid)|*.mid|Other ( *.* )|*.*";
			openFileDialog1.InitialDirectory	= UIFramework.GetWorkingPath();
			if(openFileDialog1.ShowDialog() != DialogResult.OK) return;

			String filename						= openFileDialog1.FileName;
			if((filename.Length > 0) && (CheckDirectory(filename) == true))
			{
				UIFramework.LoadSound(filename);
				this.RebuildClassDefinitions();
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			String workingpath		= UIFramework.GetWorkingPath();

			if(workingpath != "")
			{
				// The working path ends with a directory separator, so cutting at the last one gives
				// the folder itself: "/game/data/" starts the browser at "/game/data".
				folderBrowserDialog1.SelectedPath		= workingpath.Substring(0, workingpath.LastIndexOf(Path.DirectorySeparatorChar));
			}

			folderBrowserDialog1.ShowNewFolderButton= false;
			folderBrowserDialog1.Description		= "Select Working Path";
			if(folderBrowserDialog1.ShowDialog() != DialogResult.OK) return;
			String path								= folderBrowserDialog1.SelectedPath;

			if(path != "")
			{
				// The working path is passed with a trailing directory separator, as in the other
				// import calls.
				UIFramework.SetWorkingPath(path + Path.DirectorySeparatorChar);
			}
		}
		private bool CheckDirectory(String path)
		{
			if(path.ToUpper().IndexOf(UIFramework.GetWorkingPath().ToUpper()) >= 0)
				return true;

			MessageBox.Show("The object you are loading isn't in the working path. Either choose the object from the working path or reset the working path.\n\nPath Choose:\n\t" + path + "\n\nWorking Path:\n\t" + UIFramework.GetWorkingPath(), "Bad Path");
			return false;
		}
		
		/// <summary>
		/// Each focus change sends the engine HandleKeyEvent(0, false), but only once Ready,
		/// because the engine is initialised only then.
		/// </summary>
		private void FocusGained(object sender, EventArgs e)
		{
			if(Ready)
				UIFramework.HandleKeyEvent(0, false);
		}

		private void FocusLost(object sender, EventArgs e)
		{
			if(Ready)
				UIFramework.HandleKeyEvent(0, false);
		}
		
		/// <summary>
		/// Shows the floating tool windows again, unless the activation comes with focus still
		/// inside the property window or the drag window.
		/// </summary>
		private void MainForm_Activated(object sender, System.EventArgs e)
		{
			if(Ready)
				UIFramework.HandleKeyEvent(0, false);
			if(this.propertyWindow != null && !this.propertyWindow.ContainsFocus && (this.dragView == null || !this.dragView.ContainsFocus))
			{
				SetToolWindowsVisible(true);
			}
		}
		
		/// <summary>
		/// Hides the tool windows only when the main window is minimized, so they go down with it
		/// and come back through MainForm_Activated.
		/// </summary>
		private void MainForm_Deactivate(object sender, System.EventArgs e)
		{
			if(Ready)
				UIFramework.HandleKeyEvent(0, false);
			if(this.WindowState == FormWindowState.Minimized)
			{
				SetToolWindowsVisible(false);
			}
		}
		
		/// <summary>
		/// A docked objects or properties window always stays hidden, since its panel lives in the
		/// main form. An attached render view is an MDI child and is left alone, and a closed drag
		/// window is skipped.
		/// </summary>
		private void SetToolWindowsVisible(bool visible)
		{
			if(this.propertyWindow == null)
			{
				return;
			}

			if(editorOptions.m_AttachPropertiesWindow || !visible)
			{
				propertyWindow.Hide();
			}
			else
			{
				propertyWindow.Show();
			}

			if(editorOptions.m_AttachObjectsWindow || !visible)
			{
				objectsWindow.Hide();
			}
			else
			{
				objectsWindow.Show();
			}

			if(!editorOptions.m_AttachRenderWindow)
			{
				if(!visible)
				{
					renderView.Hide();
				}
				else
				{
					renderView.Show();
				}
			}

			if(dragView == null)
			{
				return;							// The WorkSpace window was closed
			}
			if(!visible)
			{
				dragView.Hide();
			}
			else
			{
				dragView.Show();
			}
		}

		private void Tool_GridSize_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void MainForm_SizeChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Each attach or detach command only changes flags in editorOptions and lets
		/// UpdateWindowsLayout move the panels.
		/// </summary>
		private void menuItem30_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachObjectsWindow	= true;
			this.UpdateWindowsLayout();
		}

		private void menuItem37_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachObjectsWindow		= true;
			editorOptions.m_AttachPropertiesWindow	= true;
			editorOptions.m_AttachRenderWindow		= true;
			this.UpdateWindowsLayout();
		}

		/// <summary>
		/// Detach All leaves the render view's attach flag as it is.
		/// </summary>
		private void menuItem38_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachObjectsWindow		= false;
			editorOptions.m_AttachPropertiesWindow	= false;
			this.UpdateWindowsLayout();
		}

		private void menuItem31_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachPropertiesWindow	= true;
			this.UpdateWindowsLayout();
		}

		private void menuItem32_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachRenderWindow		= true;
			this.UpdateWindowsLayout();
		}

		private void menuItem34_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachObjectsWindow		= false;
			this.UpdateWindowsLayout();
		}

		private void menuItem35_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachPropertiesWindow	= false;
			this.UpdateWindowsLayout();
		}

		private void menuItem36_Click(object sender, System.EventArgs e)
		{
			editorOptions.m_AttachRenderWindow		= false;
			this.UpdateWindowsLayout();
		}

		/// <summary>
		/// Asks the engine to reload its images through an editor property.
		/// </summary>
		private void menuItem5_Click_1(object sender, System.EventArgs e)
		{
			UIFramework.SetEditorProperty("Images", "Refresh");
		}

		/// <summary>
		/// Loads another file without calling UIFramework.Reset first, unlike LoadLevel, then
		/// rebuilds both trees and shows the merged file in the title. m_SaveFile is not changed,
		/// so Save still writes to the file loaded first.
		/// </summary>
		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.Title			= "Merge";
			openFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			openFileDialog1.FileName = "";
			openFileDialog1.ShowDialog();

			String filename = openFileDialog1.FileName;
			if(filename.Length > 0)
			{
				ClassTree.ClearSelNodes();
				ClassTree.Nodes.Clear();
				ObjectTree.ClearSelNodes();
				ObjectTree.Nodes.Clear();
				this.EnumeratedTypes.Clear();
				if(UIFramework.LoadEditorFile(filename) == true)
				{
					this.FillClassTree();
					this.FillObjectTree(ObjectTree.Nodes, UIFramework.GetRootObjectIds());
					LoadWindowLayout();
					this.Text = "UIEditor - " + filename;
				}
			}
		}

		/// <summary>
		/// Showing waits for WaitTimer to tick, so an operation that finishes sooner never shows
		/// the form. Hiding happens at once and also cancels a pending show.
		/// </summary>
		public void SetWaitFormVisible(bool vis)
		{
			if(vis == true)
			{
				WaitTimer.Enabled = true;
			}
			else
			{
				WaitTimer.Enabled = false;
				m_WaitForm.Hide();
			}
		}

		/// <summary>
		/// Shows the wait form on each tick until SetWaitFormVisible(false) disables the timer.
		/// </summary>
		private void WaitTimer_Tick(object sender, System.EventArgs e)
		{
			m_WaitForm.Show();
		}

		/// <summary>
		/// Disabling first makes this run once per save request. It releases the lock taken by the
		/// save handlers. A file the engine could not write is reported, and the changes count as
		/// unsaved again.
		/// </summary>
		private void SaveTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				SaveTimer.Enabled		= false;
				m_Locked				= false;

				if(!UIFramework.SaveToFile(m_SavePath, false))
				{
					// A false result is turned into an exception so that both kinds of failure
					// reach the same message.
					throw new IOException(m_SavePath);
				}
			}
			catch(Exception exc)
			{
				m_AskForConfirmSaveAtEnd = true;
				MessageBox.Show(this, "The file could not be written: " + exc.Message + ". FILE NOT SAVED!");
			}

		}

		/// <summary>
		/// One-shot: hides the splash and stops.
		/// </summary>
		private void IntroImageTimer_Tick(object sender, System.EventArgs e)
		{
			m_IntroImage.Visible			= false;
			this.IntroImageTimer.Stop();
		}

		/// <summary>
		/// Like Set Working Path, but the chosen folder is applied with SetWorkingPathForce, and
		/// the Load dialog follows at once.
		/// </summary>
		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			String workingpath		= UIFramework.GetWorkingPath();

			if(workingpath != "")
			{
				folderBrowserDialog1.SelectedPath		= workingpath.Substring(0, workingpath.LastIndexOf(Path.DirectorySeparatorChar));
			}

			folderBrowserDialog1.ShowNewFolderButton= false;
			folderBrowserDialog1.Description		= "Select Working Path";
			if(folderBrowserDialog1.ShowDialog() != DialogResult.OK) return;
			String path								= folderBrowserDialog1.SelectedPath;

			if(path != "")
			{
				UIFramework.SetWorkingPathForce(path + Path.DirectorySeparatorChar);
				this.loadLayout(sender, e);
			}
		}







		/// <summary>
		/// Cascades the logic editors, then the timeline editors, each 50 pixels right of and below
		/// the previous one, starting at (250, 250). When the top would pass 400, the next window
		/// goes to (200, 0), so the fifth window lands at (200, 0) and the sixth at (250, 50).
		/// Timeline editors continue the sequence where the logic editors stopped.
		/// </summary>
		private void menuItem40_Click(object sender, System.EventArgs e)
		{
            int posX = 200;
            int posY = 200;
            for (int i = 0; i < m_LogicWindows.Count; i++)
            {
                posX += 50;
                posY += 50;
                if (posY > 400)
                {
                    posX = 200;
                    posY = 0;
                }
                ((LogicEditor)m_LogicWindows[i]).Left = posX;
                ((LogicEditor)m_LogicWindows[i]).Top = posY;
            }

            IDictionaryEnumerator enumerator = m_TimelineWindows.GetEnumerator();

			while(enumerator.MoveNext())
			{
                TimelineEditor te = (TimelineEditor)enumerator.Value;
                posX += 50;
                posY += 50;
                if (posY > 400)
                {
                    posX = 200;
                    posY = 0;
                }
                te.Left = posX;
                te.Top = posY;
			}

            this.UpdateWindowsLayout();
		}

		private void menuItem32_Click_1(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void MainForm_Closed(object sender, System.EventArgs e)
		{
			
		}

		private void menuItem36_Click_1(object sender, System.EventArgs e)
		{
			String help = "http://www.editorhelp.example/editor/index.html";
			// Mono's shell execute no longer opens addresses, so there the desktop's xdg-open is given it.
			if(Environment.OSVersion.Platform == PlatformID.Unix) System.Diagnostics.Process.Start("xdg-open", help);
			else System.Diagnostics.Process.Start(help);
		}

		/// <summary>
		/// Resets the stored positions of the main, objects, drag and properties windows and moves
		/// an open drag window to (200, 200); the render view keeps its position.
		/// </summary>
		private void menuItem41_Click(object sender, System.EventArgs e)
		{
            editorOptions.m_ObjectsWindowTop = 50;
            editorOptions.m_ObjectsWindowLeft = 50;
            editorOptions.m_DragWindowLeft = 100;
            editorOptions.m_DragWindowTop = 100;
            editorOptions.m_PropertiesWindowTop = 150;
            editorOptions.m_PropertiesWindowLeft = 150;
            editorOptions.m_MainWindowLeft = 0;
            editorOptions.m_MainWindowTop = 0;
            if(this.dragView != null)
            {
                this.dragView.Left = 200;
                this.dragView.Top = 200;
            }
            this.UpdateWindowsLayout();
		}

		/// <summary>
		/// Save writes straight to the current save file when there is one and it is not read-only,
		/// queuing the write through SaveTimer with polling locked. Otherwise it falls back to Save
		/// As, which shows its own dialog.
		/// </summary>
		private void menuItem42_Click(object sender, System.EventArgs e)
		{
			m_Locked = true;
			SaveWindowLayout();
				
			if(m_SaveFile.Length > 0)
			{
				FileInfo fi				= new FileInfo(m_SaveFile);
				if(fi.Exists && ((fi.Attributes & FileAttributes.ReadOnly) != 0))
				{
					saveLayout(sender, e);	
				}
				else
				{
					SetWaitFormVisible(true);
					m_SavePath				= m_SaveFile;

					SaveTimer.Enabled		= true;
					m_AskForConfirmSaveAtEnd = false;
					return;
				}
			}
			else
			{
				saveLayout(sender, e);	
			}
		}

		/// <summary>
		/// Holds one object's state for undo and redo. m_Object is the live proxy and m_State a
		/// clone holding the values to restore. For a deleted object, m_Object is null, and the
		/// name, parent proxy and child states are kept so that Revert can rebuild the subtree.
		/// </summary>
		private class ObjectState
		{
			private ObjectProxy			m_Object;
			private ObjectProxy			m_State;
			private ObjectProxy			m_Parent;
			private String				m_ObjectName;
			private ObjectState[]		m_Children;

			// State of a deleted object, including its place in the tree and its children
			public ObjectState(ObjectProxy Obj, TreeNode ObjectNode)
			{
				m_Object				= Obj;
				m_State					= m_Object.Clone();
				// A proxy holds values only once its node was selected or created here, so the
				// values to restore are read from the engine.
				String[] classProperties	= UIFramework.GetClassPropertyNames(m_State.classProxy.GetName());
				if(classProperties != null)
				{
					foreach(String name in classProperties)
					{
						if(name == null || name.Length < 1) continue;

						m_State.SetProperty(name, UIFramework.GetObjectPropertyValue(m_State.objectId, name));
					}
				}
				m_ObjectName			= ObjectNode.Text;
				if(ObjectNode.Parent != null)
				{
					m_Parent			= (ObjectProxy)ObjectNode.Parent.Tag;
				}
				if(ObjectNode.Nodes.Count > 0)
				{
					m_Children			= new ObjectState[ObjectNode.Nodes.Count];
					int i				= 0;
					foreach(TreeNode child in ObjectNode.Nodes)
					{
						// Children are captured recursively with the same constructor, each from
						// its own node.
						m_Children[i++]	= new ObjectState((ObjectProxy)child.Tag, child);
					}
				}
				// Cleared last so that Revert and GetCurrentState treat this object as deleted.
				m_Object				= null;
			}

			/// <summary>
			/// Snapshot of the proxy's current values, used for redo entries and by
			/// PushSelectedObjectState.
			/// </summary>
			public ObjectState(ObjectProxy Obj)
			{
				m_Object				= Obj;
				m_State					= m_Object.Clone();
			}

			/// <summary>
			/// Snapshot in which one property holds an earlier value, so reverting puts that value
			/// back on the live object.
			/// </summary>
			public ObjectState(ObjectProxy Obj, String StateTag, String StateVal)
			{
				m_Object				= Obj;
				m_State					= m_Object.Clone();
				m_State.SetProperty(StateTag, StateVal);
			}

			/// <summary>
			/// Puts the saved values back. For a deleted object it first recreates it in the
			/// engine, passing the saved id where other callers pass an empty string, then restores
			/// its name, registers a new proxy and adds its node. The node goes under ParentNode
			/// when a parent state is being restored, otherwise under the saved parent's node if
			/// that still exists, else at the tree's root. Children are restored afterwards, each
			/// attached to this object, so a parent always exists before its children.
			/// </summary>
			public void Revert(MainForm main, TreeNode ParentNode, ObjectState ParentObjectState)
			{
				if(m_Object == null)
				{
					// Recreate the deleted object
					UIFramework.CreateObject(m_State.classProxy.GetName(), m_State.objectId);
					UIFramework.SetObjectName(m_State.objectId, m_ObjectName);
					m_Object								= m_State.classProxy.CreateObject();
					m_Object.objectId						= m_State.objectId;
					main.objectTable[m_Object.objectId]		= m_Object;

					TreeNode node;
					if(ParentNode == null)
					{
						if(m_Parent == null)
						{
							node							= main.ObjectTree.Nodes.Add(m_ObjectName);
						}
						else
						{
							TreeNode parent					= main.FindTreeNode(m_Parent.objectId, main.ObjectTree.Nodes);
							if(parent != null)
							{
								node						= parent.Nodes.Add(m_ObjectName);
								UIFramework.AddObject(m_Object.objectId, m_Parent.objectId);
							}
							else
							{
								node						= main.ObjectTree.Nodes.Add(m_ObjectName);
							}
						}
					}
					else
					{
						node								= ParentNode.Nodes.Add(m_ObjectName);
						UIFramework.AddObject(m_Object.objectId, ParentObjectState.GetCurrentState().objectId);
					}
					node.Tag								= m_Object;

					if(m_Children != null)
					{
						foreach(ObjectState child in m_Children)
						{
							child.Revert(main, node, this);
						}
					}
				}

				// Compares each public field of the live proxy with the snapshot. Where the
				// comparison reports a difference, the snapshot's value is written to the engine;
				// CopyState then copies the snapshot into the live proxy.
				foreach(FieldInfo field in m_Object.GetType().GetFields())
				{
					if(field.GetValue(m_Object) != field.GetValue(m_State))
					{
						// The engine property name is the field name without its first two
						// characters. An empty id marks a class node, whose state is the class default.
						if(m_Object.objectId == "")
						{
							UIFramework.SetPropertyDefaultValue(m_Object.classProxy.GetName(), field.Name.Substring(2), field.GetValue(m_State).ToString());
						}
						else
						{
							UIFramework.SetObjectPropertyValue(m_Object.objectId, field.Name.Substring(2), field.GetValue(m_State).ToString());
						}
					}
				}
				m_Object.CopyState(m_State);
			}

			/// <summary>
			/// Returns null for a deleted object until Revert has recreated it.
			/// </summary>
			public ObjectProxy GetCurrentState()
			{
				return m_Object;
			}
		}
    }
}
