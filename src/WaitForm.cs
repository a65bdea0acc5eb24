/*
 * Shows a topmost, centred "Please Wait" dialog with no control box, whose progress bar loops
 * endlessly instead of reporting real progress. A timer raises the bar by one on each tick and
 * wraps it back to the start. The timer is switched on at load, follows the form's visibility, and
 * is stopped when the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Editor
{
	public class WaitForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		public WaitForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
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
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(344, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Please Wait";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 40);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(344, 32);
			this.progressBar1.Step = 100;
			this.progressBar1.TabIndex = 1;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// WaitForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(360, 94);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label1);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WaitForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.WaitForm_Closing);
			this.Load += new System.EventHandler(this.WaitForm_Load);
			this.VisibleChanged += new System.EventHandler(this.WaitForm_VisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion

    private void timer1_Tick(object sender, System.EventArgs e)
    {
      // Wrapping before the increment keeps the value cycling from 1 to 100, so it never passes
      // the bar's default maximum of 100.
      if (progressBar1.Value >= 100)
        progressBar1.Value = 0;

      progressBar1.Value += 1;
    }

    private void WaitForm_Load(object sender, System.EventArgs e)
    {      
      timer1.Enabled = true;
    }

    private void WaitForm_VisibleChanged(object sender, System.EventArgs e)
    {
      // A hidden form stops animating, and showing it again resumes the loop from where it
      // stopped.
      timer1.Enabled = Visible;
    }

    private void WaitForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Stopping here keeps ticks from reaching the bar while the form is being torn down.
      timer1.Enabled = false;
    }
	}
}
