/*
 * A tool window with a property grid and a class-name text box inside one panel, where most layout
 * and appearance values are read from the form's resources. Its move and resize handlers copy the
 * window bounds into EditorOptions once SetEditorOptions has supplied one; until then nothing is
 * stored.
 */
namespace Editor
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;


	public class PropertyGridWindow : System.Windows.Forms.Form
	{
		public System.Windows.Forms.Panel PropertiesPanel;
		public System.Windows.Forms.TextBox ObjectClassName;
		public System.Windows.Forms.PropertyGrid propertyGrid;
		private System.ComponentModel.Container components = null;
		private EditorOptions editorOptions;

		public PropertyGridWindow()
		{
			editorOptions = null;
			InitializeComponent();
		}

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertyGridWindow));
			this.PropertiesPanel = new System.Windows.Forms.Panel();
			this.ObjectClassName = new System.Windows.Forms.TextBox();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.PropertiesPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// PropertiesPanel
			// 
			this.PropertiesPanel.AccessibleDescription = resources.GetString("PropertiesPanel.AccessibleDescription");
			this.PropertiesPanel.AccessibleName = resources.GetString("PropertiesPanel.AccessibleName");
			this.PropertiesPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("PropertiesPanel.Anchor")));
			this.PropertiesPanel.AutoScroll = ((bool)(resources.GetObject("PropertiesPanel.AutoScroll")));
			this.PropertiesPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("PropertiesPanel.AutoScrollMargin")));
			this.PropertiesPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("PropertiesPanel.AutoScrollMinSize")));
			this.PropertiesPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PropertiesPanel.BackgroundImage")));
			this.PropertiesPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.propertyGrid,
																						   this.ObjectClassName});
			this.PropertiesPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("PropertiesPanel.Dock")));
			this.PropertiesPanel.Enabled = ((bool)(resources.GetObject("PropertiesPanel.Enabled")));
			this.PropertiesPanel.Font = ((System.Drawing.Font)(resources.GetObject("PropertiesPanel.Font")));
			this.PropertiesPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("PropertiesPanel.ImeMode")));
			this.PropertiesPanel.Location = ((System.Drawing.Point)(resources.GetObject("PropertiesPanel.Location")));
			this.PropertiesPanel.Name = "PropertiesPanel";
			this.PropertiesPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("PropertiesPanel.RightToLeft")));
			this.PropertiesPanel.Size = ((System.Drawing.Size)(resources.GetObject("PropertiesPanel.Size")));
			this.PropertiesPanel.TabIndex = ((int)(resources.GetObject("PropertiesPanel.TabIndex")));
			this.PropertiesPanel.Text = resources.GetString("PropertiesPanel.Text");
			this.PropertiesPanel.Visible = ((bool)(resources.GetObject("PropertiesPanel.Visible")));
			// 
			// ObjectClassName
			// 
			this.ObjectClassName.AccessibleDescription = resources.GetString("ObjectClassName.AccessibleDescription");
			this.ObjectClassName.AccessibleName = resources.GetString("ObjectClassName.AccessibleName");
			this.ObjectClassName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ObjectClassName.Anchor")));
			this.ObjectClassName.AutoSize = ((bool)(resources.GetObject("ObjectClassName.AutoSize")));
			this.ObjectClassName.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ObjectClassName.BackgroundImage")));
			this.ObjectClassName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ObjectClassName.Dock")));
			this.ObjectClassName.Enabled = ((bool)(resources.GetObject("ObjectClassName.Enabled")));
			this.ObjectClassName.Font = ((System.Drawing.Font)(resources.GetObject("ObjectClassName.Font")));
			this.ObjectClassName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ObjectClassName.ImeMode")));
			this.ObjectClassName.Location = ((System.Drawing.Point)(resources.GetObject("ObjectClassName.Location")));
			this.ObjectClassName.MaxLength = ((int)(resources.GetObject("ObjectClassName.MaxLength")));
			this.ObjectClassName.Multiline = ((bool)(resources.GetObject("ObjectClassName.Multiline")));
			this.ObjectClassName.Name = "ObjectClassName";
			this.ObjectClassName.PasswordChar = ((char)(resources.GetObject("ObjectClassName.PasswordChar")));
			this.ObjectClassName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ObjectClassName.RightToLeft")));
			this.ObjectClassName.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("ObjectClassName.ScrollBars")));
			this.ObjectClassName.Size = ((System.Drawing.Size)(resources.GetObject("ObjectClassName.Size")));
			this.ObjectClassName.TabIndex = ((int)(resources.GetObject("ObjectClassName.TabIndex")));
			this.ObjectClassName.Text = resources.GetString("ObjectClassName.Text");
			this.ObjectClassName.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("ObjectClassName.TextAlign")));
			this.ObjectClassName.Visible = ((bool)(resources.GetObject("ObjectClassName.Visible")));
			this.ObjectClassName.WordWrap = ((bool)(resources.GetObject("ObjectClassName.WordWrap")));
			// 
			// propertyGrid
			// 
			this.propertyGrid.AccessibleDescription = resources.GetString("propertyGrid.AccessibleDescription");
			this.propertyGrid.AccessibleName = resources.GetString("propertyGrid.AccessibleName");
			this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("propertyGrid.Anchor")));
			this.propertyGrid.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("propertyGrid.BackgroundImage")));
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("propertyGrid.Dock")));
			this.propertyGrid.Enabled = ((bool)(resources.GetObject("propertyGrid.Enabled")));
			this.propertyGrid.Font = ((System.Drawing.Font)(resources.GetObject("propertyGrid.Font")));
			this.propertyGrid.HelpVisible = ((bool)(resources.GetObject("propertyGrid.HelpVisible")));
			this.propertyGrid.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("propertyGrid.ImeMode")));
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid.Location = ((System.Drawing.Point)(resources.GetObject("propertyGrid.Location")));
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("propertyGrid.RightToLeft")));
			this.propertyGrid.Size = ((System.Drawing.Size)(resources.GetObject("propertyGrid.Size")));
			this.propertyGrid.TabIndex = ((int)(resources.GetObject("propertyGrid.TabIndex")));
			this.propertyGrid.Text = resources.GetString("propertyGrid.Text");
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.propertyGrid.Visible = ((bool)(resources.GetObject("propertyGrid.Visible")));
			// 
			// PropertyGridWindow
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.PropertiesPanel});
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "PropertyGridWindow";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Resize += new System.EventHandler(this.PropertyGridWindow_Resize);
			this.Move += new System.EventHandler(this.PropertyGridWindow_Move);
			this.PropertiesPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}



		private void PropertyGridWindow_Move(object sender, System.EventArgs e)
		{
			if ( editorOptions != null )
			{
				editorOptions.m_PropertiesWindowLeft = this.Left;
				editorOptions.m_PropertiesWindowTop = this.Top;
				editorOptions.m_PropertiesWindowWidth = this.Width;
				editorOptions.m_PropertiesWindowHeight = this.Height;
			}
		}

		/// <summary>
		/// Records the same bounds as the move handler, so the saved values follow both moves and
		/// resizes.
		/// </summary>
		private void PropertyGridWindow_Resize(object sender, System.EventArgs e)
		{
			if ( editorOptions != null )
			{
				editorOptions.m_PropertiesWindowLeft = this.Left;
				editorOptions.m_PropertiesWindowTop = this.Top;
				editorOptions.m_PropertiesWindowWidth = this.Width;
				editorOptions.m_PropertiesWindowHeight = this.Height;
			}
		}
	}
}
