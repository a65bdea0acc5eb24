/*
 * Provides a navigator tool window for the editor's view: a scaled "VIEW" box in PanelScroll
 * stands for the render window, and a trackbar from -100 to 100 sets the zoom. Left-dragging
 * inside the panel moves a crosshair, and each change sends the zoom and the X and Y screen
 * offsets through UIFramework.SetEditorProperty. The form is reshaped to keep the render window's
 * aspect ratio. pointAt, scaleAmount and windowRec are shared by every method. Load runs
 * UpdateZoom and then CenterPanel, and closing saves the bounds into the options and notifies the
 * main form.
 */
using System.Windows.Forms;
using System.Configuration;
using System;
using System.Drawing;

namespace Editor
{
	public class WindowDrag : System.Windows.Forms.Form
	{
    private System.Windows.Forms.Panel WorkSpace_BGGround;
		private System.Windows.Forms.TrackBar WorkSpace_Zoom;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button WorkSpace_Center;

    /// <summary>
    /// These hold the mouse position and pointAt as they were on left button down, and each move is
    /// measured from them.
    /// </summary>
    private int MouseXStart = 0;
    private int MouseYStart = 0;
    private int DragStartX = 0;
    private int DragStartY = 0;
    private bool MouseDownClick = false;
    /// <summary>
    /// scaleAmount is 1 minus trackbar/100, so it runs from 0 to 2: for example 50 gives 0.5 and
    /// -100 gives 2.
    /// </summary>
    private double scaleAmount = 0;
    private double scaleAmountInvert = 0;
    
    private MainForm mainForm;
    private System.Windows.Forms.Panel WorkSpace_CenterPanel;
    private System.Windows.Forms.Panel CrossVert;
    private System.Windows.Forms.Panel CrossHorz;
    private Rectangle windowRec;
    private Rectangle formRecLast;
    private System.Windows.Forms.TextBox zoomAmount;
    private System.Windows.Forms.Panel PanelScroll;
    private System.Windows.Forms.Label ViewText;
    private System.Windows.Forms.Button WorkSpace_Center100;
    private System.Windows.Forms.Button ButtonCenter;

    /// <summary>
    /// pointAt is the crosshair's offset from the view box's corner in unscaled units, and it is
    /// multiplied by scaleAmount to place the crosshair on screen.
    /// </summary>
    private Point pointAt = new Point();
    private EditorOptions m_EditorOptions;

    public WindowDrag(MainForm main, EditorOptions options)
    {
      mainForm = main;
      m_EditorOptions = options;
      // The view box keeps the render size's aspect, and the offsets sent are scaled to it.
      windowRec = new Rectangle(0, 0, options.m_RenderWindowWidth, options.m_RenderWindowHeight);
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
    }

#region Windows Form Designer generated code

    /// <summary>
    /// The form's Enabled value is read from the app setting "WindowDrag.Enabled", and
    /// AppSettingsReader throws if that key is missing.
    /// </summary>
    private void InitializeComponent()
    {
      System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
      this.WorkSpace_BGGround = new System.Windows.Forms.Panel();
      this.ButtonCenter = new System.Windows.Forms.Button();
      this.WorkSpace_Center100 = new System.Windows.Forms.Button();
      this.zoomAmount = new System.Windows.Forms.TextBox();
      this.WorkSpace_Center = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.WorkSpace_Zoom = new System.Windows.Forms.TrackBar();
      this.WorkSpace_CenterPanel = new System.Windows.Forms.Panel();
      this.ViewText = new System.Windows.Forms.Label();
      this.CrossVert = new System.Windows.Forms.Panel();
      this.CrossHorz = new System.Windows.Forms.Panel();
      this.PanelScroll = new System.Windows.Forms.Panel();
      this.WorkSpace_BGGround.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.WorkSpace_Zoom)).BeginInit();
      this.WorkSpace_CenterPanel.SuspendLayout();
      this.PanelScroll.SuspendLayout();
      this.SuspendLayout();
      // 
      // WorkSpace_BGGround
      // 
      this.WorkSpace_BGGround.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.WorkSpace_BGGround.BackColor = System.Drawing.SystemColors.ActiveBorder;
      this.WorkSpace_BGGround.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.WorkSpace_BGGround.Controls.Add(this.ButtonCenter);
      this.WorkSpace_BGGround.Controls.Add(this.WorkSpace_Center100);
      this.WorkSpace_BGGround.Controls.Add(this.zoomAmount);
      this.WorkSpace_BGGround.Controls.Add(this.WorkSpace_Center);
      this.WorkSpace_BGGround.Controls.Add(this.label1);
      this.WorkSpace_BGGround.Controls.Add(this.WorkSpace_Zoom);
      this.WorkSpace_BGGround.Location = new System.Drawing.Point(0, 0);
      this.WorkSpace_BGGround.Name = "WorkSpace_BGGround";
      this.WorkSpace_BGGround.Size = new System.Drawing.Size(372, 24);
      this.WorkSpace_BGGround.TabIndex = 0;
      // 
      // ButtonCenter
      // 
      this.ButtonCenter.Location = new System.Drawing.Point(322, 2);
      this.ButtonCenter.Name = "ButtonCenter";
      this.ButtonCenter.Size = new System.Drawing.Size(46, 20);
      this.ButtonCenter.TabIndex = 5;
      this.ButtonCenter.Text = "Center";
      this.ButtonCenter.Click += new System.EventHandler(this.ButtonCenter_Click);
      // 
      // WorkSpace_Center100
      // 
      this.WorkSpace_Center100.Location = new System.Drawing.Point(240, 2);
      this.WorkSpace_Center100.Name = "WorkSpace_Center100";
      this.WorkSpace_Center100.Size = new System.Drawing.Size(42, 20);
      this.WorkSpace_Center100.TabIndex = 4;
      this.WorkSpace_Center100.Text = "100%";
      this.WorkSpace_Center100.Click += new System.EventHandler(this.WorkSpace_Center100_Click);
      // 
      // zoomAmount
      // 
      this.zoomAmount.Location = new System.Drawing.Point(200, 0);
      this.zoomAmount.Name = "zoomAmount";
      this.zoomAmount.Size = new System.Drawing.Size(38, 20);
      this.zoomAmount.TabIndex = 3;
      this.zoomAmount.Text = "100%";
      this.zoomAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.zoomAmount.TextChanged += new System.EventHandler(this.zoomAmount_TextChanged);
      this.zoomAmount.Leave += new System.EventHandler(this.zoomAmount_ValidateText);
      this.zoomAmount.Enter += new System.EventHandler(this.zoomAmount_MouseClickEnter);
      // 
      // WorkSpace_Center
      // 
      this.WorkSpace_Center.Location = new System.Drawing.Point(284, 2);
      this.WorkSpace_Center.Name = "WorkSpace_Center";
      this.WorkSpace_Center.Size = new System.Drawing.Size(38, 20);
      this.WorkSpace_Center.TabIndex = 2;
      this.WorkSpace_Center.Text = "50%";
      this.WorkSpace_Center.Click += new System.EventHandler(this.WorkSpace_Center_Click);
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(2, 6);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(40, 12);
      this.label1.TabIndex = 1;
      this.label1.Text = "Zoom";
      // 
      // WorkSpace_Zoom
      // 
      this.WorkSpace_Zoom.AutoSize = false;
      this.WorkSpace_Zoom.Location = new System.Drawing.Point(46, 0);
      this.WorkSpace_Zoom.Maximum = 100;
      this.WorkSpace_Zoom.Minimum = -100;
      this.WorkSpace_Zoom.Name = "WorkSpace_Zoom";
      this.WorkSpace_Zoom.Size = new System.Drawing.Size(150, 22);
      this.WorkSpace_Zoom.TabIndex = 0;
      this.WorkSpace_Zoom.TickStyle = System.Windows.Forms.TickStyle.None;
      this.WorkSpace_Zoom.Value = 50;
      this.WorkSpace_Zoom.Scroll += new System.EventHandler(this.WorkSpace_Zoom_Scroll);
      // 
      // WorkSpace_CenterPanel
      // 
      this.WorkSpace_CenterPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.WorkSpace_CenterPanel.BackColor = System.Drawing.SystemColors.ControlLight;
      this.WorkSpace_CenterPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.WorkSpace_CenterPanel.Controls.Add(this.ViewText);
      this.WorkSpace_CenterPanel.Enabled = false;
      this.WorkSpace_CenterPanel.Location = new System.Drawing.Point(6, 14);
      this.WorkSpace_CenterPanel.Name = "WorkSpace_CenterPanel";
      this.WorkSpace_CenterPanel.Size = new System.Drawing.Size(90, 60);
      this.WorkSpace_CenterPanel.TabIndex = 2;
      // 
      // ViewText
      // 
      this.ViewText.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ViewText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.ViewText.Location = new System.Drawing.Point(0, 0);
      this.ViewText.Name = "ViewText";
      this.ViewText.Size = new System.Drawing.Size(88, 58);
      this.ViewText.TabIndex = 0;
      this.ViewText.Text = "VIEW";
      this.ViewText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // CrossVert
      // 
      this.CrossVert.BackColor = System.Drawing.Color.Black;
      this.CrossVert.Location = new System.Drawing.Point(18, -26);
      this.CrossVert.Name = "CrossVert";
      this.CrossVert.Size = new System.Drawing.Size(14, 196);
      this.CrossVert.TabIndex = 3;
      // 
      // CrossHorz
      // 
      this.CrossHorz.BackColor = System.Drawing.Color.Black;
      this.CrossHorz.Location = new System.Drawing.Point(-20, 120);
      this.CrossHorz.Name = "CrossHorz";
      this.CrossHorz.Size = new System.Drawing.Size(150, 8);
      this.CrossHorz.TabIndex = 4;
      // 
      // PanelScroll
      // 
      this.PanelScroll.Controls.Add(this.CrossVert);
      this.PanelScroll.Controls.Add(this.CrossHorz);
      this.PanelScroll.Controls.Add(this.WorkSpace_CenterPanel);
      this.PanelScroll.Location = new System.Drawing.Point(14, 62);
      this.PanelScroll.Name = "PanelScroll";
      this.PanelScroll.Size = new System.Drawing.Size(114, 180);
      this.PanelScroll.TabIndex = 5;
      this.PanelScroll.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUpEvent);
      this.PanelScroll.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMoveEvent);
      this.PanelScroll.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDownEvent);
      // 
      // WindowDrag
      // 
      this.AutoScale = false;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackColor = System.Drawing.SystemColors.Window;
      this.ClientSize = new System.Drawing.Size(372, 300);
      this.ControlBox = false;
      this.Controls.Add(this.WorkSpace_BGGround);
      this.Controls.Add(this.PanelScroll);
      this.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.Enabled = ((bool)(configurationAppSettings.GetValue("WindowDrag.Enabled", typeof(bool))));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WindowDrag";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Text = "WorkSpace";
      this.Resize += new System.EventHandler(this.WindowDrag_Resize);
      this.Load += new System.EventHandler(this.WindowDrag_Load);
      this.Closed += new System.EventHandler(this.WindowDrag_Closed);
      this.Activated += new System.EventHandler(this.OnFocus);
      this.Deactivate += new System.EventHandler(this.OnUnFocus);
      this.WorkSpace_BGGround.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.WorkSpace_Zoom)).EndInit();
      this.WorkSpace_CenterPanel.ResumeLayout(false);
      this.PanelScroll.ResumeLayout(false);
      this.ResumeLayout(false);

    }
#endregion

    private void WorkSpace_Center_Click(object sender, System.EventArgs e) {
      WorkSpace_Zoom.Value = 50;
      recenter();
    }

    private void WorkSpace_Center100_Click(object sender, System.EventArgs e) {
      WorkSpace_Zoom.Value = 0;      
      recenter();
    }
    private void recenter() {
      UpdateZoom();
      CenterScreenView();      
      SendData();
    }

    private void SendData()
    {
      // Trackbar 50 gives -0.5, then 1 - cos(-pi/4) ≈ 0.293, which to the fourth power is ≈ 0.0074
      // and is sent as -0.0074. Trackbar 100 gives -1. Negative trackbar values pass through
      // linearly up to 1.
      double zoom = (Convert.ToDouble(WorkSpace_Zoom.Value)/-100.0);
      if (zoom < 0)      
      {      
        zoom = 1.0-Math.Cos(Math.PI / 2 * zoom);
        zoom = zoom*zoom*zoom*zoom;
        if (zoom > 0.0) zoom *= -1.0;
      }
      
      // Any failure in the editor call is swallowed, so dragging and zooming keep working.
      try
      {
        UIFramework.SetEditorProperty("Zoom", ""+zoom);
        // The offset is pointAt as a fraction of the box size, scaled to render pixels and by
        // scaleAmount, and Y is negated.
        UIFramework.SetEditorProperty("ScreenOffsetX", "" + (int)((pointAt.X  / (double)WorkSpace_CenterPanel.Width)*windowRec.Width*scaleAmount));
        UIFramework.SetEditorProperty("ScreenOffsetY", "" + -(int)((pointAt.Y / (double)WorkSpace_CenterPanel.Height)*windowRec.Height*scaleAmount));
      }
      catch{}
    }

    private void CenterScreenView()
    {
      // The box is the scroll panel scaled by scaleAmount. Above 1.0 it is larger than the panel,
      // and the centring gives it a negative Left and Top.
      WorkSpace_CenterPanel.Width = (int)(PanelScroll.Width * scaleAmount);
      WorkSpace_CenterPanel.Height = (int)(PanelScroll.Height * scaleAmount);      
      WorkSpace_CenterPanel.Left = (PanelScroll.Width - WorkSpace_CenterPanel.Width) / 2;
      WorkSpace_CenterPanel.Top = (PanelScroll.Height - WorkSpace_CenterPanel.Height) / 2;
      ResetCrosshairs();
    }

    private void CenterPanel()  {  
      CenterScreenView();
      // Of windowRec, only Width and Height are read elsewhere. Zeroing pointAt moves the
      // crosshair back to the box's corner.
      windowRec.Y = WorkSpace_CenterPanel.Top;
      windowRec.X = WorkSpace_CenterPanel.Left;      
      pointAt.X = 0;
      pointAt.Y = 0;
      ResetCrosshairs();
    }
    
    private void WorkSpace_Zoom_Scroll(object sender, System.EventArgs e)
    {
      UpdateZoom();
    }

    private void UpdateZoom()
    {
      scaleAmountInvert = Convert.ToDouble(WorkSpace_Zoom.Value) / 100;
		  scaleAmount = (1.0f - scaleAmountInvert);
		  // At trackbar 100 the scale would be 0, and 1/scaleAmount in OnMouseMoveEvent would
		  // divide by zero.
		  if (scaleAmount == 0f) scaleAmount = 0.009;

      Font oldFont = ViewText.Font;
      ViewText.Font = new Font(oldFont.FontFamily,(float) (24*scaleAmount));
      // The old font is disposed only after the label has been given the new one.
      oldFont.Dispose();
      
      zoomAmount.Text = WorkSpace_Zoom.Value + "%";
      ResizeForm();      
      ResetCrosshairs();
      SendData();
    }

    private void ResetCrosshairs()
    {      
      CrossVert.Left = WorkSpace_CenterPanel.Left + (int)(pointAt.X * scaleAmount);
      CrossHorz.Top = WorkSpace_CenterPanel.Top + (int)(pointAt.Y * scaleAmount);
      CrossHorz.Left = 0;
      CrossVert.Top = 0;
    }

    private void WindowDrag_Resize(object sender, System.EventArgs e)
    {
      ResizeForm();            
    }

    private void WindowDrag_Load(object sender, System.EventArgs e)
    {
       // The crosshair panels are thinned to one-pixel lines, then the initial trackbar value of
       // 50 is applied and the box is centred.
       CrossHorz.Height = 1;
       CrossVert.Left = 1;
       CrossHorz.Height = 1;
       CrossHorz.Width = Width;
       CrossVert.Height = Height;
       CrossVert.Width = 1;
       scaleAmount = 1.0;
       UpdateZoom();
       CenterPanel();
    }

    //called when the form needs resized

    private void ResizeForm()
    {
      int topMargin = 0;
      // formRecLast holds the last enforced size. A width change derives the height, and otherwise
      // the width is derived from the height minus the toolbar. For example, with a render of
      // 800x600, a width of 372 and a toolbar of 24, the height becomes 279+24=303.
      if (formRecLast.Width != Width || formRecLast.Height != Height)
      {
        topMargin = WorkSpace_BGGround.Top + WorkSpace_BGGround.Height;        
        if (formRecLast.Width != Width)
        {
          //need to fit height          
          formRecLast.Width = Width;
          double heightScale = windowRec.Height/(double)windowRec.Width;          
          formRecLast.Height = (int)(   formRecLast.Width * heightScale   ) + topMargin;          
        }
        else
        {

          formRecLast.Height = Height;          
          double widthScale = windowRec.Width/(double)windowRec.Height;          

          formRecLast.Width = (int)((formRecLast.Height-topMargin) * widthScale);          
        }        
        Height = formRecLast.Height;
        Width = formRecLast.Width;

        PanelScroll.Left = 0;
        PanelScroll.Top = topMargin;
        PanelScroll.Width = formRecLast.Width ;
        // Subtracting topMargin twice also leaves a margin of toolbar height at the bottom.
        PanelScroll.Height = formRecLast.Height-(PanelScroll.Top*2);        
      }

      CenterScreenView();
      CrossHorz.Height = 1;
      CrossHorz.Width = Width;
      CrossVert.Height = Height;
      CrossVert.Width = 1;
    }
    #region Display Form
    //load the window layout from the editor options
    public void LoadWindowLayout(EditorOptions editor)
    {
      Bounds = new Rectangle(editor.m_DragWindowLeft, editor.m_DragWindowTop, editor.m_DragWindowWidth, editor.m_DragWindowHeight);
    }
    //save the display layout for later
    public void SaveWindowLayout(EditorOptions editor)
    {
      editor.m_DragWindowLeft= Left;
      editor.m_DragWindowTop= Top;
      editor.m_DragWindowWidth= Width;
      editor.m_DragWindowHeight= Height;
    }


    #endregion
    /// <summary>
    /// The bounds are written back into the same options object that the constructor received.
    /// </summary>
    private void WindowDrag_Closed(object sender, System.EventArgs e)
    {
      SaveWindowLayout(m_EditorOptions);
      mainForm.dragViewClose();
    }

    private void OnMouseMoveEvent(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (!MouseDownClick) return;

      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        return;
      }

      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        int deltaX = (e.X-MouseXStart);
        int deltaY = (e.Y-MouseYStart);

        // Dividing by scaleAmount turns screen pixels into unscaled units. At a scale of 0.5, a
        // 10-pixel drag adds 20, which ResetCrosshairs draws as 10 pixels, so the crosshair
        // follows the mouse.
        pointAt.X = (int)(DragStartX + deltaX  * (1/scaleAmount));
        pointAt.Y = (int)(DragStartY + deltaY  * (1/scaleAmount));
        ResetCrosshairs();
        SendData();
        return;
      }
    }

    private void OnMouseUpEvent(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      MouseDownClick = false;
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        // A right-button release resets the zoom to 50 and re-centres the box but keeps pointAt.
        WorkSpace_Center_Click(sender,null);
        return;
      }

    }
    private void OnMouseDownEvent(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        return;
      }
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        MouseDownClick = true;
        DragStartX = pointAt.X;
        DragStartY = pointAt.Y;
        MouseXStart = e.X;
        MouseYStart = e.Y;
      }
    }
    private void OnFocus(object sender, EventArgs e)
    {

    }
    private void OnUnFocus(object sender, EventArgs e)
    {

    }



    private void zoomAmount_TextChanged(object sender, System.EventArgs e)
    {
    }

    private void zoomAmount_MouseClickEnter(object sender, System.EventArgs e)
    {
      // The field is cleared so a new number can be typed.
      zoomAmount.Text = "";
    }

    private void zoomAmount_ValidateText(object sender, System.EventArgs e)
    {           
      try
      {
        // The text must be a plain integer, so "50%" fails and the catch re-applies the current
        // trackbar value, which also restores the text. Clamping keeps the value inside the
        // trackbar's range.
        int zoom = Convert.ToInt32(zoomAmount.Text);
        if (zoom > 100) zoom = 100;
        if (zoom < -100) zoom = -100;
        WorkSpace_Zoom.Value = zoom;
        UpdateZoom();
        CenterPanel();
      }
      catch { recenter(); }        
    }

    private void ButtonCenter_Click(object sender, System.EventArgs e)
    {
      // CenterPanel zeroes pointAt after recenter has already sent the data, so the final SendData
      // sends the zero offset.
      recenter();
      CenterPanel();
      SendData();
    }
  }
}
