/*
 * Turns mouse, key and focus events on a render window into UIFramework calls, sending the client
 * area's width and height with each mouse event. Most handlers first check the main form's Ready
 * flag, but button presses and releases are always sent and also disable or enable the main form's
 * property panel.
 */
namespace Editor
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for RenderView.
	/// </summary>
	public class RenderView : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private MainForm mainRef;


		public RenderView(MainForm main)
		{
			mainRef = main;
			InitializeComponent();
		}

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

		private void InitializeComponent()
		{
			// 
			// RenderView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.KeyPreview = true;
			this.Name = "RenderView";
			this.Text = "RenderView";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RenderViewMouseEventDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RenderViewMouseEventUp);
			this.Activated += new System.EventHandler(this.RenderView_Activated);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.RenderView_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RenderViewMouseEventMove);
			this.Leave += new System.EventHandler(this.RenderView_Leave);
			this.Enter += new System.EventHandler(this.RenderView_Enter);
			this.Deactivate += new System.EventHandler(this.RenderView_Deactivate);

		}

		private void RenderView_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}

		/// <summary>
		/// Disables the property panel while a button is held; the release handler enables it
		/// again. Each button sends its own press code, a right press first pushes the selected
		/// object's state, and any other button sends 0.
		/// </summary>
		private void RenderViewMouseEventDown(object sender, MouseEventArgs e)
		{
			mainRef.SetPropertyPanelEnabled( false );
			int flags = 0;
			switch(e.Button)
			{
				case MouseButtons.Left:
					flags = 2;
					break;
				case MouseButtons.Middle:
					flags = 6;
					break;
				case MouseButtons.Right:
					mainRef.PushSelectedObjectState();
					flags = 4;
					break;
			}
			UIFramework.HandleMouseEvent( e.X,e.Y,e.Delta, flags, this.ClientRectangle.Width, this.ClientRectangle.Height );
		}

		private void RenderViewMouseEventUp(object sender, MouseEventArgs e)
		{
			mainRef.SetPropertyPanelEnabled( true );
			// Release codes differ from the press codes of the same button; unlisted buttons again
			// send 0.
			int flags = 0;
			switch(e.Button)
			{
				case MouseButtons.Left:
					flags = 3;
					break;
				case MouseButtons.Middle:
					flags = 7;
					break;
				case MouseButtons.Right:
					flags = 5;
					break;
			}
			UIFramework.HandleMouseEvent( e.X,e.Y,e.Delta, flags, this.ClientRectangle.Width, this.ClientRectangle.Height );
		}
		private void RenderViewMouseEventMove(object sender, MouseEventArgs e)
		{
			if ( mainRef.Ready )
			{
				// Moves always send code 1 and are dropped while the main form is not Ready.
				UIFramework.HandleMouseEvent( e.X,e.Y,e.Delta, 1, this.ClientRectangle.Width, this.ClientRectangle.Height );
			}
		}

		public void RenderView_KeyDown(object sender, KeyEventArgs e)
		{
			if ( mainRef.Ready )
			{
				UIFramework.HandleKeyEvent( e.KeyValue, true );
			}
		}

		public void RenderView_KeyUp(object sender, KeyEventArgs e)
		{
			if ( mainRef.Ready )
			{
				// When CheckKeysUp returns true, the release is not passed on to UIFramework.
				if ( mainRef.CheckKeysUp( e ) )
					return;

				UIFramework.HandleKeyEvent( e.KeyValue, false );
			}
		}

		private void RenderView_Enter(object sender, System.EventArgs e)
		{
			if ( mainRef.Ready )
			{
				// Each focus change (enter, activate, leave, deactivate) sends key value 0 as a
				// release.
				UIFramework.HandleKeyEvent( 0, false );
			}
		}

		private void RenderView_Activated(object sender, System.EventArgs e)
		{
			if ( mainRef.Ready )
			{
				UIFramework.HandleKeyEvent( 0, false );
			}
		}

		private void RenderView_Leave(object sender, System.EventArgs e)
		{
			if ( mainRef.Ready )
			{
				UIFramework.HandleKeyEvent( 0, false );
			}
		}

		private void RenderView_Deactivate(object sender, System.EventArgs e)
		{
			if ( mainRef.Ready )
			{
				UIFramework.HandleKeyEvent( 0, false );
			}
		}
	}
	
}
