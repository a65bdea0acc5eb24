using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Editor
{
	/// <summary>
	/// Summary description for IntroImage.
	/// </summary>
	public class IntroImage : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		public IntroImage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Bounds.X is used for both X and Y. The size here replaces the designer ClientSize of
			// 506 x 232.
			this.Bounds=new Rectangle(Bounds.X,Bounds.X,512,256);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing is true, never from the
			// finalizer path.
			if( disposing )
			{
				if(components != null)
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
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(506, 232);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IntroImage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IntroImage";
			this.TopMost = true;
		}
		#endregion
	}
}
